/*
 * Plays a skill cutscene while game time is frozen, then fires the skill. StartSkill sets
 * timeScale to 0, starts the animators and the mask fade, and lets a subclass prepare through
 * SetConfig. It then starts CheckUpdate, which every 0.02 real seconds calls ColliderScanBlock and
 * checks whether the skill animation has finished. OnExit fades the canvas, restores timeScale and
 * runs ExecuteSkill, which isExecuteSkill limits to one call. It then raises SkillFinishEvent and
 * destroys the object. Subclasses override SetConfig, ColliderScanBlock and SetTsumSkillContext;
 * the last builds the payload sent with SkillExecuteEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;


public class TsumSkillAnimation : MonoBehaviour
{
    [SerializeField] protected CanvasGroup canvasGroup;
    [SerializeField] protected Image maskImage;
    [SerializeField] protected Image tsumImage;
    [SerializeField] protected Sprite tsumSprite;
    [SerializeField] protected TsumSkillType tsumSkillType;
    [SerializeField] protected Animator lightAnimator;
    [SerializeField] protected Animator skillAnimator;

    [HideInInspector] public int blockId;
    [HideInInspector] public int skillLevel;
    [HideInInspector] public float skillValue;
    /// <summary>
    /// Set once the skill event has been sent, so later ExecuteSkill calls do nothing.
    /// </summary>
    [HideInInspector] private bool isExecuteSkill;

    public void StartSkill()
    {
        canvasGroup.alpha = 1;
        Time.timeScale = 0F;
        tsumImage.sprite = tsumSprite;
        lightAnimator.Play(0);
        skillAnimator.Play(0);

        maskImage.SetAlpha(0);
        // The fade ignores timeScale so it advances while time is 0.
        maskImage.DOFade(0.8F, 0.15F).SetUpdate(true);

        // SetConfig runs before the coroutine starts, so colliders are sized before the first
        // ColliderScanBlock.
        SetConfig();
        StartCoroutine("CheckUpdate");
    }

    protected virtual void SetConfig()
    {

    }

    private IEnumerator CheckUpdate()
    {   
        while (true)
        {
            // A realtime wait is needed because timeScale is 0 here, and a scaled WaitForSeconds
            // would never finish.
            yield return new WaitForSecondsRealtime(0.02F);
            ColliderScanBlock();
            // normalizedTime reaches 1 once the current state has played through one time.
            if (skillAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1F)
            {
                OnExit();
            }
        }
    }

    protected virtual void ColliderScanBlock()
    {

    }

    protected virtual TsumSkillContext SetTsumSkillContext()
    {
        return null;
    }

    public void OnExit()
    {
        // SetUpdate(true) lets the fade run with time frozen. Cleanup waits for OnComplete, so
        // game time resumes only after the canvas has faded out.
        canvasGroup.DOFade(0F, 0.1F).SetUpdate(true).OnComplete(() =>
        {
            StopCoroutine("CheckUpdate");
            Time.timeScale = 1F;
            enabled = false;
            ExecuteSkill();
            GameEvents.SkillFinishEvent.Invoke();
            Destroy(gameObject);
        });
    }

    public void ExecuteSkill()
    {
        if (isExecuteSkill)
        {
            return;
        }
        GameEvents.SkillExecuteEvent?.Invoke(tsumSkillType, SetTsumSkillContext());
        isExecuteSkill = true;
    }
}


/// <summary>
/// Payload sent with SkillExecuteEvent. Each skill fills only the fields it needs, and the rest
/// keep their defaults.
/// </summary>
public class TsumSkillContext
{
    public int areaIndex;
    public int blockId;
    public int friendBlockId;
    public BubbleType bubbleType;
    public Vector2 position;
    public Sprite sprite;
    public Sprite halo;
    public Sprite outline;
    public Sprite shape;
}
