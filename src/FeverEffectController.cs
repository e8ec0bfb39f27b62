/*
 * Plays the fever visuals on ScoreManager's enter and exit events. Entering shows the mask and the
 * title animation, and once the title finishes lights the border and, 0.05 s later, the bonus
 * counter; exiting hides mask and lights at once and lets the counter fade out.
 */
using UnityEngine;

/// <summary>
/// 统筹fever的全部展示效果
/// </summary>
public class FeverEffectController : MonoBehaviour
{
    [SerializeField] private FeverLight feverLight;
    [SerializeField] private GameObject feverMask;
    [SerializeField] private FeverTitleAnim feverTitle;
    [SerializeField] private FeverBounsText feverBounsText;
    private void Start()
    {
        ScoreManager.FeverEnterEvent.AddListener(Show);
        ScoreManager.FeverExitEvent.AddListener(Hide);
    }
    private void OnDestroy()
    {
        ScoreManager.FeverEnterEvent.RemoveListener(Show);
        ScoreManager.FeverExitEvent.RemoveListener(Hide);
    }

    private void Show()
    {
        feverMask.gameObject.SetActive(true);
        feverTitle.ShowFeverTitleAnim(() =>
        {
            feverLight.Show();
            Timer.Schedule(0.05f, () =>
            {
                feverBounsText.Show();
            }, this);
        });
    }

    private void Hide()
    {
        feverMask.gameObject.SetActive(false);
        feverLight.Hide();
        // UpdateNormalScore runs only after the counter's hide sequence completes.
        feverBounsText.Hide(ScoreManager.Instance.UpdateNormalScore);
    }
}
