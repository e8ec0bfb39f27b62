/*
 * Shows a coin that hops near its start point and then flies to a target. Show takes an instance
 * from ExplodeEffects and does nothing when that returns null. PlayAnim hides the object, makes
 * the coin sprite transparent, then builds one sequence: reactivate, wait 0.2s, fire the Animator
 * "Start" trigger, jump while fading in, pause, fly to the target, pause, then call onComplete and
 * RecycleEvent in that order.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Rendering;

public class CoinFireworksAnim : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _coinSprite;
    [SerializeField] private Animator _animator;
    
    public Action RecycleEvent;

    Sequence sequence;

    public static void Show(Canvas canvas, Vector3 from, Vector3 to, Action onComplete = null)
    {
        var coinFireworks = ExplodeEffects.Instance.ShowCoinFireworks();

        if(null != coinFireworks)
        {
            coinFireworks.transform.position = from;
            coinFireworks.PlayAnim(from, to, onComplete);
        }
    }


    public void PlayAnim(Vector2 from, Vector2 to, Action onComplete)
    {
        gameObject.SetActive(false);
        
        //金币透明度
        UnityUtil.SetAlpha(_coinSprite, 0);

        //随机移动
        var offsetX = UnityEngine.Random.Range(-0.5f, 0.5f);
        var height = UnityEngine.Random.Range(0f, 0.5f);
        var duration = 0.5f;
        var jumpPower = 0.5f;
        
        // Adding a Vector2 drops z, so the jump target and the later path lie at z = 0.
        Vector3 jumpPosition = from + new Vector2(offsetX, height);
        
        sequence = DOTween.Sequence();

        sequence.AppendCallback(() => {            
            gameObject.SetActive(true);
        });
        
        sequence.AppendInterval(0.2f);

        sequence.AppendCallback(() => {            
            _animator.SetTrigger("Start");
        });

        sequence.Append(transform.DOJump(jumpPosition, jumpPower, 1, duration).SetEase(Ease.Linear));

        sequence.Join(_coinSprite.DOFade(1, 0.2f));

        //停留
        sequence.AppendInterval(0.1f);

        var dist = Vector2.Distance(to, from);

        // Flight time scales with distance: 8.5 units takes 0.8s and 4.25 units takes 0.4s.
        sequence.Append(transform.DOPath(new Vector3[]{jumpPosition, to}, dist / 8.5f * 0.8f, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.OutCubic));

        sequence.AppendInterval(0.1f);

        sequence.OnComplete(()=>
        {
            onComplete?.Invoke();
            RecycleEvent?.Invoke();
        })
        .SetRecyclable(true);
    }
}
