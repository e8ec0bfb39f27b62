/*
 * Animates a coin label over 0.4 s on unscaled time, from the last value passed to UpdateText to
 * the new one, floored to whole numbers.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CoinsText : MonoBehaviour {
    [SerializeField] Text coinsText;
    private int coins;

    private void Start()
    {
        coinsText.text = "0";
    }

    public void UpdateText(int v)
    {
        DOTween.To(value => {
            coinsText.text = CustomUtil.ThousandSystem(Math.Floor(value));
        }, coins, v, 0.4f).SetUpdate(true);
        coins = v;
    }
}
