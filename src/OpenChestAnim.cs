/*
 * Drives a chest-opening view: SetType picks the idle, open and mask sprites, and three public
 * hooks mark the opening stages, raising OnOpen and OnOpenComplete and finally removing the
 * Animator and fading out the lights.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OpenChestAnim : MonoBehaviour
{
    public Image chestIdleImg;
    public Image chestOpenImg;
    public Image chestMaskImg;
    public Image[] lights;
    public Sprite[] chestIdleSprites;
    public Sprite[] chestOpenSprites;
    public Sprite[] chestMaskSprites;
    public ParticleSystem openParticle;
    
    public Action OnOpen { get; set; }
    public Action OnOpenComplete { get; set; }

    private void Start()
    {
        
    }

    public void SetType(int type)
    {
        enabled = true;
        // type starts at 1: type 1 reads index 0 of each sprite array.
        chestIdleImg.sprite = chestIdleSprites[(type - 1)];
        chestOpenImg.sprite = chestOpenSprites[(type - 1)];
        chestMaskImg.sprite = chestMaskSprites[(type - 1)];
    }

    public void OnOpenProgress()
    {
        OnOpen?.Invoke();
        openParticle.gameObject.SetActive(true);
        openParticle.Play();
        // The burst particle is hidden again 1 s after it starts.
        Timer.Schedule(1f, () =>
        {
            openParticle.gameObject.SetActive(false);
        }, this);
    }

    public void OnOpenEnd()
    {
        OnOpenComplete?.Invoke();
    }

    public void OnAllCardsShowEnd()
    {
        // Removing the Animator stops it from driving the images, and then each light fades out
        // over 1 s after a 0.25 s delay.
        Destroy(GetComponent<Animator>());
        foreach (var light in lights)
        {
            light.DOFade(0, 1).SetDelay(0.25f);
        }
    }
}
