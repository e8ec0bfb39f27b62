/*
 * Keeps a diamond label in step with the account balance and rolls the number to each new value
 * when the diamond event fires. It also loops a light sweep and opens the diamonds dialog from its
 * add button. Start subscribes, and OnDestroy unsubscribes and kills both tweens.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class DiamondSetter : MonoBehaviour {
    [SerializeField]
    private MButton addBtn;
    [SerializeField]
    private TextMeshProUGUI diamondText;
    [SerializeField]
    private Image light;
    [SerializeField]
    private float changeSpeed = 200f;
    private Tweener changeTween;
    private Sequence lightSequence;


    private void Start()
    {
        diamondText.text = AccountRecord.Instance.Diamonds.ToString("N0");
        AccountRecord.Instance.DiamondChangedEvent.AddListener(OnDiamondChanged);
        PlayAnimation();
        addBtn.onClick.AddListener(DiamondShopClick);
    }

    private void OnDestroy()
    {
        AccountRecord.Instance.DiamondChangedEvent.RemoveListener(OnDiamondChanged);
        changeTween.Kill();
        lightSequence.Kill();
    }

    /// <summary>
    /// count is the change in diamonds, and a change of 0 is ignored. The roll time is
    /// sqrt(|count|)/200 s, clamped to 0.1–2 s, so 10000 diamonds roll for 0.5 s.
    /// </summary>
    private void OnDiamondChanged(int count)
    {
        if (count == 0) {
            return;
        }
        int olddiamond = AccountRecord.Instance.Diamonds - count;
        int newdiamond = AccountRecord.Instance.Diamonds;
        float duration = Mathf.Sqrt(Mathf.Abs(count)) / changeSpeed;
        duration = Mathf.Clamp(duration, 0.1f, 2f);
        changeTween.Kill();
        changeTween = DOTween.To(x =>
        {
            diamondText.text = x.ToString("N0");
        }, olddiamond, newdiamond, duration);
    }
    public void DiamondShopClick()
    {
        addBtn.PlayClickAnimation(() =>
        {
            DialogUtil.ShowDialog("DiamondsDialog");
            //埋點
            UserBehavior.Instance.HomeAddGems();
        });
    }

    private void PlayAnimation()
    {
        // The sweep starts half a second after Start and is scheduled with this component as its
        // owner.
        Timer.Schedule(0.5f, () =>
        {
            lightSequence = DOTween.Sequence();
            lightSequence.Append(light.rectTransform.DOAnchorPosX(113, 0.5f)).AppendInterval(5f).SetLoops(-1);
        }, this);
    }
}
