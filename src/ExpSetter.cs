/*
 * Shows the account level and experience percentage, moving the progress image sideways instead of
 * filling it, once in Start and again on each AccountRecord experience change until destroyed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class ExpSetter : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private TextMeshProUGUI expText;
    [SerializeField] private Image progress;
    [SerializeField] float changeSpeed = 200f;

    private void Start()
    {
        levelText.text = string.Format("{0}",AccountRecord.Instance.LevelOrder);
        expText.text = string.Format("{0}%", AccountRecord.Instance.ExpPer);
        // Maps 0% to x = -250 and 100% to x = 0; e.g. 40% gives -250 + 100 = -150.
        progress.rectTransform.anchoredPosition = new Vector2(-250 + (AccountRecord.Instance.ExpPer / 100.0f * 250), 0);
        AccountRecord.Instance.ExpChangedEvent.AddListener(OnExpChanged);

    }
    private void OnDestroy()
    {
        AccountRecord.Instance.ExpChangedEvent.RemoveListener(OnExpChanged);
    }

    /// <summary>
    /// The argument is ignored; both labels and the bar are re-read from AccountRecord.
    /// </summary>
    void OnExpChanged(int exp)
    {
        levelText.text = string.Format("{0}", AccountRecord.Instance.LevelOrder);
        expText.text = string.Format("{0}%", AccountRecord.Instance.ExpPer);
        progress.rectTransform.anchoredPosition = new Vector2(-250 + (AccountRecord.Instance.ExpPer / 100.0f * 250), 0);
    }

}
