/*
 * Skill panel for a character's details. onStart stores the add callback, wires the button and
 * subscribes Init to GameEvents.UpGradeSkillLevel, which OnDestroy removes. Init shows "skill
 * level/max", the detail text and the percentage, and places the bar at width times progress over
 * 100. At the maximum skill level CheckSkillIsFull replaces the percentage with "Max" and empties
 * the bar.
 */
using System;
using DG.Tweening;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SkillInfoGroup : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI skillText;
    [SerializeField]
    private TextMeshProUGUI numberTxt;
    [SerializeField]
    private TextMeshProUGUI skillProTxt;
    [SerializeField]
    private RectTransform skillPro;

    [SerializeField]
    private MButton addBtn;

    private Action addEvent;

    private bool isLevelCap;

    public void onStart(Action addEvent)
    {
        this.addEvent = addEvent;
        addBtn.onClick.AddListener(OnAddClick);

        GameEvents.UpGradeSkillLevel.AddListener(Init);
    }

    void OnAddClick()
    {
        addBtn.PlayClickAnimation(() =>
        {
            this.addEvent?.Invoke();
        });
    }

    public void Init(Character character)
    {
        // The flag is cached here because CheckSkillIsFull reads it instead of the character.
        isLevelCap = character.IsMaxSkillLevel;
        skillText.text = $"{character.SkillLevel}/{character.MaxSkillLevel}";
        numberTxt.text = character.SkillDetail;
        skillProTxt.text = character.SkillProgress + "%";
        // The bar is placed at once with no tween, e.g. width 300 and 50% give x = 150.
        skillPro.anchoredPosition = new Vector2(skillPro.sizeDelta.x * (character.SkillProgress / 100f), skillPro.anchoredPosition.y);
        CheckSkillIsFull(character);
    }

    /// <summary>
    /// 檢查技能是否達到上限
    /// </summary>
    /// <param name="character"></param>
    private void CheckSkillIsFull(Character character)
    {
        if (isLevelCap)
        {
            skillProTxt.text = "Max";
            skillPro.anchoredPosition = new Vector2(0, skillPro.anchoredPosition.y);
        }
    }

    private void OnDestroy()
    {
        GameEvents.UpGradeSkillLevel.RemoveListener(Init);
    }
}
