/*
 * Keeps a coin label in step with the account balance and rolls the number to each new value when
 * the coin event fires. It also loops a light sweep and opens the coins dialog from its add
 * button. Start subscribes, and OnDestroy unsubscribes and kills both tweens.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class CoinSetter : MonoBehaviour {

    [SerializeField] private MButton addBtn;
    [SerializeField] private TextMeshProUGUI coinText;
    [SerializeField] private Image light;
    [SerializeField] private float changeSpeed = 200f;
    private Tweener changeTween;
    private Sequence lightSequence;


    private void Start()
    {
        coinText.text = AccountRecord.Instance.Coins.ToString("N0");
        AccountRecord.Instance.CoinChangedEvent.AddListener(OnCoinChanged);
        PlayAnimation();
        addBtn.onClick.AddListener(CoinsShopClick);
    }

    private void OnDestroy()
    {
        AccountRecord.Instance.CoinChangedEvent.RemoveListener(OnCoinChanged);
        changeTween.Kill();
        lightSequence.Kill();
    }

    /// <summary>
    /// The argument is the change, not the balance, so the old value is the current balance minus
    /// it. For example, +400 rolls for sqrt(400)/200 = 0.1 s, and the 2 s cap is reached at 160000.
    /// A new change kills the running roll.
    /// </summary>
    private void OnCoinChanged(int coins)
    {
        if (coins == 0) {
            return;
        }
        int oldCoins = AccountRecord.Instance.Coins - coins;
        int newCoins = AccountRecord.Instance.Coins;
        float duration = Mathf.Sqrt(Mathf.Abs(coins)) / changeSpeed;
        duration = Mathf.Clamp(duration, 0.1f, 2f);
        changeTween.Kill();
        changeTween = DOTween.To(x =>
        {
            coinText.text = x.ToString("N0");
        }, oldCoins, newCoins, duration);
    }
    public void CoinsShopClick()
    {
        addBtn.PlayClickAnimation(() =>
        {
            DialogUtil.ShowDialog("CoinsDialog");
            //埋點
            UserBehavior.Instance.HomeAddCoins();
        });
    }

    private void PlayAnimation()
    {
        lightSequence = DOTween.Sequence();
        lightSequence.Append(light.rectTransform.DOAnchorPosX(113, 0.5f)).AppendInterval(5f).SetLoops(-1);
    }
}
