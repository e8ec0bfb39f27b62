/*
 * Flies this object along a path from GetMovePath, between its current position and the target,
 * choosing one of two ParticleMoveType values at random, then runs onComplete. The object stays
 * hidden until the sequence's first update reactivates it, and the sequence is not kept, so
 * nothing here can stop it.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class ClueFireworksAnim : MonoBehaviour
{
    public void PlayAnim(Vector2 from, Vector2 to, Action onComplete, float? duration = null)
    {
        gameObject.SetActive(false);
        
        Vector3[] path;
        
        //根据随机数确定爆炸花的最终位置,往左边飞还是往右边飞
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            path = GetMovePath.GetDiamondMovePath(transform.position, to, ParticleMoveType.径左下方直线移动)
                .ToArray();
        }
        else
        {
            path = GetMovePath.GetDiamondMovePath(transform.position, to, ParticleMoveType.径右下方直线移动)
                .ToArray();
        }
        
        var sequence = DOTween.Sequence();
        sequence.Append(transform
            .DOPath(path, duration ?? 1f, PathType.Linear, PathMode.Full3D, 10)
            .SetEase(Ease.OutCubic)
        );
        
        sequence.InsertCallback(0f, () => {            
            gameObject.SetActive(true);
        });
        
        // With the default 1s path, onComplete fires about 1.15s after the call.
        sequence.AppendInterval(0.15f);
        
        sequence.OnComplete(() => {
            onComplete?.Invoke();
        });
    }

}
