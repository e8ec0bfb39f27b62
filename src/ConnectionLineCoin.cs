/*
 * Shows the coin badge on a selected piece: ShowCoin pops it in at full alpha, Disable dims it to
 * half, and Hide makes it invisible without deactivating it. The background always sorts one below
 * the coin, and ResetSortingOrder restores the order captured in Awake.
 */
using UnityEngine;
using DG.Tweening;

public class ConnectionLineCoin : MonoBehaviour {

    [SerializeField]
    private SpriteRenderer coin;

    [SerializeField]
    private SpriteRenderer bg;

    private Vector3 originScale;
    private int bornOrder;
    private void Awake() {
        originScale = transform.localScale;
        bornOrder = coin.sortingOrder;
    }

    public void ShowCoin() {
        Enable();
        transform.eulerAngles = Vector3.zero;
        transform.localScale = Vector3.zero;
        // Grows from zero to the scale captured in Awake over 0.4 seconds, with an overshoot.
        transform.DOScale(originScale, 0.4f).SetEase(Ease.OutBack);
    }

    private void Enable() {
        UnityUtil.SetAlpha(coin, 1);
        UnityUtil.SetAlpha(bg, 1);
    }

    public void Hide() {
        UnityUtil.SetAlpha(coin, 0);
        UnityUtil.SetAlpha(bg, 0);
    }

    public void Disable() {
        UnityUtil.SetAlpha(coin, 0.5f);
        UnityUtil.SetAlpha(bg, 0.5f);
    }

    public void SetSortingOrder(int order) {
        coin.sortingOrder = order;
        bg.sortingOrder = order - 1;
    }

    public void ResetSortingOrder() {
        coin.sortingOrder = bornOrder;
        bg.sortingOrder = bornOrder - 1;
    }
}
