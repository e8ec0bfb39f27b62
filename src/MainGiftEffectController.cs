/*
 * Plays fly-to-counter effects for the pending home-screen rewards held in MainGiftQueue and
 * credits each reward when its effect arrives. On Start it subscribes to the queue's event; if
 * tasks are waiting, it disables UI raycasting and announces the key count. Then, 0.75 s later, it
 * asks the queue to fire the event with its dictionary. A single reward is played at once; several
 * are played one after another, 0.15 s apart after a 1 s wait. Each played reward is removed from
 * the queue, and raycasting is turned back on once all effects have been started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MainGiftEffectController : MonoBehaviour
{
    [SerializeField] private GraphicRaycaster raycaster;

    [Header("Fireworks")]
    [SerializeField] private Transform coinsFirework;
    [SerializeField] private Transform gemFirework;
    [SerializeField] private Transform energyFirework;
    [SerializeField] private Transform keyFirework;

    [Header("Targets")]
    [SerializeField] private Transform coinsFireworkTarget;
    [SerializeField] private Transform gemFireworkTarget;
    [SerializeField] private Transform energyFireworkTarget;
    [SerializeField] private Transform keyFireworkTarget;
    
    [Header("BornPos")]
    [SerializeField] private Transform coinsBornPos;
    [SerializeField] private Transform gemBornPos;
    [SerializeField] private Transform energyBornPos;
    [SerializeField] private Transform keyBornPos;

    void Start()
    { 
        Singleton<MainGiftQueue>.Instance.CheckGiftTaskEvent.AddListener(CheckGiftTask);
        
        if (Singleton<MainGiftQueue>.Instance.CheckIsHasTask())
        {
            raycaster.enabled = false;
            if (Singleton<MainGiftQueue>.Instance.IsHasKey(out var keyCount))
            {
                GameEvents.KeyAnimationEnter.Invoke(keyCount);
            }
        }

        Timer.Schedule(0.75f, () => { Singleton<MainGiftQueue>.Instance.PerformGiftTask(); }, this);
    }

    private void OnDestroy()
    {
        Singleton<MainGiftQueue>.Instance.CheckGiftTaskEvent.RemoveListener(CheckGiftTask);
    }

    private void PlayCoinEffect(Action onCompleted)
    {
        ShowFirework(coinsFirework, coinsBornPos.position, coinsFireworkTarget.position, onCompleted);
    }

    private void PlayGemEffect(Action onCompleted)
    {
        ShowFirework(gemFirework, gemBornPos.position, gemFireworkTarget.position, onCompleted);
    }

    private void PlayEneryEffect(Action onCompleted)
    {
        ShowFirework(energyFirework, energyBornPos.position, energyFireworkTarget.position, onCompleted);
    }
    
    private void PlayKeyEffect(Action onCompleted)
    {
        ShowFirework(keyFirework, keyBornPos.position, keyFireworkTarget.position, onCompleted);
    }
    
    private void ShowFirework(Transform firework, Vector3 form, Vector3 to, Action onCompleted, float moveDuration = 0.75f)
    {
        SoundManager.FinishCollectSound();

        // Each reward type has one firework object, which is moved to its start point and shown
        // before the tween.
        firework.transform.position = form;
        firework.gameObject.SetActive(true);
        
        Vector3[] waypoints = { firework.position, to };
        firework.DOPath(waypoints, moveDuration)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                // The reward is credited only after the tween finishes, and then the firework is
                // hidden.
                onCompleted?.Invoke();
                firework.gameObject.SetActive(false);
            });
    }

    public void CheckGiftTask(Dictionary<RewardType, int> giftEffects)
    {
        var len = giftEffects.Count;
        if (len > 0)
        {
            if (len > 1)
            {
                StartCoroutine(StartTask(giftEffects, len));
            }
            else
            {
                var item = giftEffects.First();
                PerformGiftTask(item.Key, item.Value);
                // Raycasting is re-enabled right after the single effect starts, not when it
                // lands.
                raycaster.enabled = true;
            }
        }
    }

    private void PerformGiftTask(RewardType rewardType, int count)
    {
        switch (rewardType)
        {
            case RewardType.Coin :
                PlayCoinEffect(() =>
                {
                    AccountRecord.Instance.AddCoins(count);
                });
                break;
            case RewardType.Gem:
                PlayGemEffect(() =>
                {
                    AccountRecord.Instance.AddDiamonds(count);
                });
                break;
            case RewardType.Heart:
                PlayEneryEffect(() =>
                {
                    AccountRecord.Instance.AddEnergy(count);
                });
                break;
            case RewardType.Key:
                // Key rewards credit nothing here; only the exit event fires.
                PlayKeyEffect(() => { GameEvents.KeyAnimationExit.Invoke(); });
                break;
        }
        // Removing the entry from the queue's dictionary is what lets StartTask's next First()
        // reach the next reward.
        Singleton<MainGiftQueue>.Instance.RemoveGiftTask(rewardType);
    }

    private IEnumerator StartTask(Dictionary<RewardType, int> giftEffects, int length)
    {
        // The dictionary passed in is the queue's own, so each PerformGiftTask shrinks it and
        // First() returns a new entry; the length taken beforehand fixes the number of loops.
        yield return new WaitForSeconds(1);
        for (int i = 0; i < length; i++)
        {
            var item = giftEffects.First();
            PerformGiftTask(item.Key, item.Value);
            
            yield return new WaitForSeconds(0.15f);
        }
        raycaster.enabled = true;
    }
}
