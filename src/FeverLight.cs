/*
 * Runs the screen-edge lights during fever. A coroutine steps every 0.15 s of real time, fading
 * out the current sprite in each of the four rows and fading in the next, so a lit spot travels
 * along each row; Hide tweens maxFade to zero so newly lit sprites get dimmer, then stops the
 * coroutine. Awake builds the row array that PlayAni reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 负责fever模式下屏幕外发光物体
/// </summary>
public class FeverLight : MonoBehaviour
{
    [SerializeField] List<SpriteRenderer> top;
    [SerializeField] List<SpriteRenderer> down;
    [SerializeField] List<SpriteRenderer> left;
    [SerializeField] List<SpriteRenderer> right;
    List<SpriteRenderer>[] lights;

    float maxFade = 1;
    float duration = 0.5f;
    Coroutine AnimationCor;
    private void Awake()
    {
        lights = new List<SpriteRenderer>[] { top, down, left, right };
    }
    public void Show()
    {
        maxFade = 1;
        AnimationCor = StartCoroutine(PlayAni());
    }

    public void Hide()
    {
        DOTween.To((v) =>
        {
            maxFade = v;
        }, maxFade, 0, duration).OnComplete(() =>
        {
            if(AnimationCor != null)
            {
                StopCoroutine(AnimationCor);
            }    
        }).SetUpdate(true);
    }

    IEnumerator PlayAni()
    {
        int index = 0;
        float fadeDuration = 0.15f;
        WaitForSecondsRealtime waitForSeconds = new WaitForSecondsRealtime(fadeDuration);
        while (true)
        {
            for (int i = 0; i < lights.Length; i++)
            {
                // Each row wraps on its own length, e.g. with four sprites step 5 dims sprite 1
                // and lights sprite 2; the dim takes 0.225 s, so it overlaps the next step.
                lights[i][(index) % lights[i].Count].DOFade(0, fadeDuration * 1.5f);
                lights[i][(index + 1) % lights[i].Count].DOFade(maxFade, fadeDuration);
            }
            index++;
            yield return waitForSeconds;
        }
    }
}
