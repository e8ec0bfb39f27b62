/*
 * Shows level, score and tsum count for a collected character and slides a progress bar offset
 * from LevelProgress. Init with isFirst true places the bar at once and records the level. Later
 * calls through UpdateData tween the bar instead, first snapping it back to zero when the level
 * has changed. For a character that is not owned, it moves the count text up to the parent and
 * hides itself.
 */
using DG.Tweening;

using TMPro;
using UnityEngine;

public class CollectTsumLevelGroup : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI levelTxt;
    [SerializeField]
    protected TextMeshProUGUI scoreTxt;
    [SerializeField]
    protected TextMeshProUGUI countTxt;
    [SerializeField]
    protected RectTransform levelPro;



    private CollectStateInfo info;
    private int startLevel;
    public void Init(CollectStateInfo info, bool isFirst)
    {
        this.info = info;
        countTxt.text = info.tsumCount.ToString();

        if (info.isHasCharacter)
        {
            levelTxt.text = $"Lv {info.character.Level}";
            scoreTxt.text = info.character.Score.ToString();

            if (isFirst)
            {
                // The level seen is kept so later updates can tell a level-up happened.
                startLevel = info.character.Level;
                // The offset is the bar width times the progress percentage, e.g. width 200 and
                // progress 45 give x = 90.
                levelPro.anchoredPosition = new Vector2(levelPro.sizeDelta.x * (info.character.LevelProgress / 100f), levelPro.anchoredPosition.y);
            }
            else
            {
                if (startLevel != info.character.Level)
                {
                    // Resetting to zero before the tween makes the bar fill from the start after a
                    // level-up instead of sliding backwards.
                    levelPro.anchoredPosition = new Vector2(0, levelPro.anchoredPosition.y);
                    startLevel = info.character.Level;
                }

                levelPro.DOAnchorPosX(levelPro.sizeDelta.x * (info.character.LevelProgress / 100f), 0.3f);
            }
            CheckLevelIsFull();
        }
        else
        {
            // Reparenting keeps the count text visible after this object is deactivated.
            countTxt.transform.SetParent(this.transform.parent);
            this.gameObject.SetActive(false);
        }

    }

    public void UpdateData(Character character)
    {
        // A snapshot that was capped is never re-run, so the capped display from the first Init
        // stays as it is.
        if (info.isHasCharacter && !info.isLevelCap)
        {
            Init(info, false);
        }
    }

    /// <summary>
    /// 檢查等級是否達到上限
    /// </summary>
    protected virtual void CheckLevelIsFull()
    {
        if (info.isLevelCap)
        {
            // At the cap the next level is shown with an empty bar.
            levelTxt.text = $"Lv {info.character.Level + 1}";
            levelPro.anchoredPosition = new Vector2(0, levelPro.anchoredPosition.y);
        }
    }
}
