/*
 * Level panel for a character's details. onStart stores the add and unlock callbacks, wires both
 * buttons, records the progress frame's width and subscribes Init to GameEvents.UpGradeLevel,
 * which OnDestroy removes. Init writes the score, the "level/stage level" text and the percentage,
 * resizes the frame, and places the bar at once or with a 0.3 s tween. CheckLevelIsFull then
 * overrides the display for the cap and max cases. onStart must run before Init, since
 * proFrameWidth stays zero until it does.
 */
using System;
using DG.Tweening;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelInfoGroup : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI levelTxt;
    [SerializeField]
    protected TextMeshProUGUI scoreTxt;
    [SerializeField]
    protected TextMeshProUGUI levelProTxt;
    [SerializeField]
    protected RectTransform proFrame;
    [SerializeField]
    protected RectTransform levelPro;

    [SerializeField]
    private MButton addBtn;

    [SerializeField]
    private MButton lockBtn;

    [SerializeField]
    private GameObject levelCapGroup;

    private Action addEvent;
    private Action unlockEvent;

    private float proFrameWidth;

    public void onStart(Action addEvent, Action unlockEvent)
    {
        this.addEvent = addEvent;
        this.unlockEvent = unlockEvent;

        addBtn.onClick.AddListener(OnAddClick);
        lockBtn.onClick.AddListener(OnLockClick);

        // The width is captured once so Init can restore it after the fixed width used at the cap.
        proFrameWidth = proFrame.sizeDelta.x;

        GameEvents.UpGradeLevel.AddListener(Init);

    }

    private void OnDestroy()
    {
        GameEvents.UpGradeLevel.RemoveListener(Init);
    }

    void OnAddClick()
    {
        // The stored callback is handed to the button's click animation rather than called
        // directly, and a null callback does nothing.
        addBtn.PlayClickAnimation(() =>
        {
            this.addEvent?.Invoke();
        });
    }

    void OnLockClick()
    {
        lockBtn.PlayClickAnimation(() =>
        {
            this.unlockEvent?.Invoke();
        });
    }

    public virtual void Init(Character character, bool isImmediate = true)
    {
        scoreTxt.text = character.Score.ToString();
        levelTxt.text = $"{character.Level}/{character.CurrentStageLevel}";
        levelProTxt.text = character.LevelProgress + "%";

        levelCapGroup.gameObject.SetActive(character.IsCharacterLevelCap);

        // A capped character gets a fixed frame width of 300; otherwise the width captured in
        // onStart is restored.
        proFrame.sizeDelta = new Vector2(character.IsCharacterLevelCap ? 300 : proFrameWidth, proFrame.sizeDelta.y);
        if (isImmediate)
        {
            // The offset is bar width times progress over 100, e.g. width 300 and 40% give x =
            // 120.
            levelPro.anchoredPosition = new Vector2(levelPro.sizeDelta.x * (character.LevelProgress / 100f), levelPro.anchoredPosition.y);
        }
        else
        {
            levelPro.DOAnchorPosX(levelPro.sizeDelta.x * (character.LevelProgress / 100f), 0.3f);
        }
        CheckLevelIsFull(character);
    }

    /// <summary>
    /// 檢查等級是否達到上限
    /// </summary>
    /// <param name="character"></param>
    protected virtual void CheckLevelIsFull(Character character)
    {
        if (character.IsCharacterLevelCap)
        {
            // At the cap the panel shows the next level, 0% and an empty bar, and replaces the
            // score with NextLevelScore.
            levelTxt.text = $"{(character.Level + 1)}/{character.CurrentStageLevel}";
            levelProTxt.text = 0 + "%";
            levelPro.anchoredPosition = new Vector2(0, levelPro.anchoredPosition.y);
            scoreTxt.text = character.NextLevelScore.ToString();
        }

        // This check runs after the cap check, so when both flags hold "Max" replaces the 0% and
        // the cap group shown by Init is hidden again.
        if (character.IsMaxCharacterLevel)
        {
            levelProTxt.text = "Max";
            levelCapGroup.gameObject.SetActive(false);
        }
    }
}
