using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One chest reward: its type's icon and its count, dealt face up by PlayCardAnim.
/// </summary>
public class RewardCard : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI countText;
    [SerializeField] private Sprite[] rewardSprites;

    public void SetContent(RewardItem rewardItem)
    {
        int index = (int)rewardItem.rewardType;
        if (index < rewardSprites.Length)
        {
            icon.sprite = rewardSprites[index];
        }
        countText.text = "x" + rewardItem.count;
        transform.localScale = Vector3.zero;
    }

    public void PlayCardAnim(Action onComplete)
    {
        transform.DOScale(1, 0.3f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(() => onComplete?.Invoke());
    }
}
