/*
 * Drives a page with three buttons that each play their click animation. Only the play button then
 * runs the callback stored by Init, and it is skipped while that callback is null.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class FriendPage : MainPageBase
{
    [SerializeField] protected MButton cardBtn;
    [SerializeField] protected MButton playBtn;
    [SerializeField] protected MButton tsumBtn;

    private Action jumpCallBack;

    public void Init(Action jumpCallBack)
    {
        this.jumpCallBack = jumpCallBack;
    }

    private void Start()
    {
        cardBtn.onClick.AddListener(OnCardClick);
        playBtn.onClick.AddListener(OnPlayClick);
        tsumBtn.onClick.AddListener(OnTsumClick);
        // Hands the buttons to the base class's list, in card, play, tsum order.
        buttons = new List<MButton>(new MButton[]{ cardBtn, playBtn, tsumBtn });
    }

    private void OnCardClick()
    {
        cardBtn.PlayClickAnimation(()=> { });
    }

    private void OnPlayClick()
    {
        playBtn.PlayClickAnimation(()=> { jumpCallBack?.Invoke(); });
    }

    private void OnTsumClick()
    {
        tsumBtn.PlayClickAnimation(()=> { });
    }
}
