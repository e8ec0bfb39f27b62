/*
 * Drives the in-game skill gauge for the current character. Progress events from ScoreManager fill
 * a circular bar. When progress reaches the character's ActivateCount, the component swaps to the
 * full sprite, plays a charge animation followed by an endless jump loop, and tells ScoreManager
 * the tsum has entered. A click, or the guide event, then starts the skill only at exactly full
 * progress: it announces SkillBeginEvent, tears the animations down through TsumExit and Reset,
 * and spawns the skill animation prefab chosen by block id. For the final reward it exits the tsum
 * and hands SelectBlock and MoveToSelect to FinalSkillRewardEvent listeners, which cycle sprites
 * and report a character ID. All listeners added in Start are removed in OnDestroy.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class TsumGroup : MonoBehaviour {

    /// <summary>
    /// 精灵图满了
    /// </summary>
    [SerializeField] Sprite fullSprite;
    [SerializeField] Canvas canvas;
    /// <summary>
    /// tusm 技能按键
    /// </summary>
    [SerializeField] MButton tusmSkillBtn;
    [SerializeField] CanvasGroup microcosmGroup;
    [SerializeField] CanvasGroup light;

    [SerializeField] Image progressImg;//圆形进度条
    [SerializeField] Image effectImg;//特效
    [SerializeField] Image finalEffctImg;

    [Header("TsumSprite")]
    [SerializeField] Image tsumImg;//tusm 精灵图
    [SerializeField] Image microcosm;//微缩星球
    [SerializeField] Image microcosm_0;//微缩星球
    [SerializeField] Image microcosm_1;//微缩星球
    [SerializeField] Image microcosm_2;//微缩星球

    /// <summary>
    /// Read from CurrentCharacter.ActivateCount in Init and used as the divisor of the fill amount.
    /// </summary>
    int totalProgress;
    /// <summary>
    /// Last value pushed by ScoreManager; it is stored even when it exceeds totalProgress.
    /// </summary>
    int progress;
    /// <summary>
    /// Held so TsumExit can kill the jump loop and complete the charge sequence.
    /// </summary>
    Sequence sequence, jumpSequence;
    /// <summary>
    /// Original x-scale of tsumImg, captured in Init; the charge animation grows to 1.3 times this
    /// value and returns to it.
    /// </summary>
    float bornScale;
    float microcosm_2_bronScale;
    /// <summary>
    /// Makes the full handling in CheckFull run once per fill and drives the light rotation in
    /// Update; Reset clears it.
    /// </summary>
    bool isFull;
    /// <summary>
    /// Set by the GameOver event and never cleared here; it freezes the bar and makes clicks do
    /// nothing.
    /// </summary>
    bool isGameOver;
    CharacterInfo characterInfo;

    TsumSkillAnimation tsumSkillAnimationPrefab;
    Sprite bornSprite;

    /// <summary>
    /// Stored by FinalSkillReward and invoked only after the selection listener calls the finish
    /// action it receives.
    /// </summary>
    Action rewardFinishEvent;

    void Start() {
        // Init runs before any subscription, so totalProgress and the sprites are already set when
        // this component receives its first event.
        Init();
        tusmSkillBtn.onClick.AddListener(OnSkillClick);
        //监听游戏结束
        GameEvents.GameOver.AddListener(OnGameOver);
        //监听最终技能
        GameEvents.FinalSkillSelectEvent.AddListener(FinalSkillReward);
        //监听更新技能进度
        ScoreManager.UpdateTsumProgressEvent.AddListener(OnTsumProgressUpdated);
        //引导技能
        GameEvents.GuideStartTsumSkill.AddListener(OnSkillClick);
    }

    void Init() {
        bornSprite = progressImg.sprite;
        //这里的总进度 是从人物数据中读取的 ，可能每个人物所需要的进度不一样
        totalProgress = CharacterCollection.Instance.CurrentCharacter.ActivateCount;
        progressImg.fillAmount = 0f;
        bornScale = tsumImg.transform.localScale.x;
        microcosm_2_bronScale = microcosm_2.transform.localScale.x;
        int blockId = ScoreManager.Instance.GetScoreInfo().blockId;
        TsumAssetData assetData;

        // With no asset data for the block id, the serialized sprites stay in place and
        // tsumSkillAnimationPrefab stays null.
        if (MonoSingleton<TsumAssetManager>.Instance.TryGetValue(blockId, out assetData)) {
            tsumImg.sprite = assetData.sprite;
            microcosm.sprite = assetData.sprite;

            microcosm_0.sprite = assetData.shape;
            microcosm_1.sprite = assetData.halo;
            microcosm_2.sprite = assetData.shape;
            // Hidden until the charge animation fades the group in.
            microcosmGroup.alpha = 0f;
            tsumSkillAnimationPrefab = assetData.tsumSkillAnimation;
        }
    }

    void OnGameOver() {
        isGameOver = true;
    }

    private void OnDestroy() {
        GameEvents.GameOver.RemoveListener(OnGameOver);
        GameEvents.FinalSkillSelectEvent.RemoveListener(FinalSkillReward);
        ScoreManager.UpdateTsumProgressEvent.RemoveListener(OnTsumProgressUpdated);
        GameEvents.GuideStartTsumSkill.RemoveListener(OnSkillClick);
    }

    void OnTsumProgressUpdated(int progress) {
        this.progress = progress;
        // With a total of 20, progress 15 gives a fill of 0.75. Progress 25 leaves the bar
        // unchanged, but CheckFull still treats it as full.
        if (progress <= totalProgress && !isGameOver) {
            progressImg.fillAmount = (progress * 1f / totalProgress);
        }
        //填充满判断
        CheckFull(progress);
    }

    void CheckFull(int progress) {
        // Fires ScoreManager.TsumEnter and the guide event once per fill, because isFull stays
        // true until Reset.
        if (progress >= totalProgress && !isFull) {
            isFull = true;
            progressImg.sprite = fullSprite;
            PlayTsumFullAnimation();
            ScoreManager.Instance.TsumEnter();
            GameEvents.GuideStartTsumEnter.Invoke();
        }
    }

    /** 进度充满动效 */
    void PlayTsumFullAnimation() {
        float duration = 0.25f;
        float duration2 = 0.3f;
        light.DOFade(1f, 0.3f);
        // Sequence: the tsum grows to 1.3x over 0.25 s; the microcosm group pops in from 4x scale
        // while the tsum settles back; then the sound, an 80x effect burst, microcosm_2 shrinking
        // and fading, and a tsum pulse to 1.25 and back to 1. After the group is hidden and one
        // further second passes, the jump loop starts. SetUpdate(true) lets it run on unscaled
        // time, so it keeps playing when Time.timeScale is 0.
        sequence = DOTween.Sequence().Append(tsumImg.transform.DOScale(bornScale * 1.3f, duration).SetEase(Ease.InBack)).AppendCallback(() => {
            //显示出技能进度条
            microcosmGroup.transform.localScale = Vector3.one * 4f;
        }).Join(tsumImg.transform.DOScale(bornScale, duration)).Join(microcosmGroup.DOFade(1f, duration2 / 2f)).Join(microcosmGroup.transform.DOScale(1f, duration2)).AppendCallback(() => {
            //播放电击声音(1.0秒左右)
            SoundManager.FullSkillSound(this);
            // Restores microcosm_2 from any earlier run before the shrink and fade tweens joined
            // below act on it.
            microcosm_2.transform.localScale = Vector3.one * microcosm_2_bronScale;
            microcosm_2.SetAlpha(1f);
        }).Join(effectImg.transform.DOScale(80f, duration * 1.5f).SetEase(Ease.OutCubic).OnComplete(() => {
            effectImg.transform.localScale = Vector3.zero;
        })).Join(microcosm_2.transform.DOScale(1f, duration).SetDelay(duration / 2f)).Join(microcosm_2.DOFade(0f, duration * 0.5f).SetDelay(duration)).Join(tsumImg.transform.DOScale(1.25f, 0.1f).SetDelay(duration / 2f)).Append(tsumImg.transform.DOScale(1f, 0.1f).SetEase(Ease.OutBack)).AppendCallback(() => {
            microcosmGroup.alpha = 0f;
        }).AppendInterval(1f).AppendCallback(() => {
            PlayTsumJumpAnimation();
        }).SetUpdate(true);
    }

    void PlayTsumJumpAnimation() {
        float duration = 0.2f;
        // Squashes the tsum to absolute scale 0.5 and back to 1, pauses one second, and loops
        // forever (-1) until TsumExit kills it.
        jumpSequence = DOTween.Sequence().Append(tsumImg.transform.DOScale(0.5f, duration).SetEase(Ease.InBack, 4f)).Append(tsumImg.transform.DOScale(1f, duration).SetEase(Ease.OutBack, 3f)).AppendInterval(1f).SetLoops(-1);
    }

    void OnSkillClick() {
        if (isGameOver) return;
        // The full check runs inside the click animation callback, so the skill starts only after
        // that animation. It requires exact equality, so a progress value above the total does not
        // fire it. The skill analytics event is sent on every click that is not blocked by game
        // over.
        tusmSkillBtn.PlayClickAnimation(() => {
            if (progress == totalProgress) {
                UseSkillEvent();
            }
        });
        //发送点击技能打点信息
        UserBehavior.Instance.PlaySkill();
    }

    void Update() {
        if (isFull == true) {
            // Spins the light clockwise at 50 degrees per second on scaled time while the gauge is
            // full.
            light.transform.Rotate(Vector3.forward * -50f * Time.deltaTime);
        }
    }

    /// <summary>
    /// 复位
    /// </summary>
    void Reset() {
        // Returns the gauge to its empty look. Note that tsumImg goes to scale one, not to
        // bornScale.
        isFull = false;
        progress = 0;
        light.alpha = 0f;
        progressImg.fillAmount = 0f;
        progressImg.sprite = bornSprite;
        microcosmGroup.alpha = 0f;
        effectImg.transform.localScale = Vector3.zero;
        tsumImg.transform.localScale = Vector3.one;
        microcosm_2.transform.localScale = Vector3.one * microcosm_2_bronScale;
        microcosm_2.SetAlpha(0f);
    }

    /// <summary>
    /// 展示图片之前先隐藏了下面  这里排除掉最终技能
    /// </summary>
    void UseSkillEvent() {
        // Order matters: listeners hear SkillBeginEvent first, then state and ScoreManager are
        // cleared, and only then is the animation spawned.
        GameEvents.SkillBeginEvent.Invoke();
        TsumExit();
        ShowTsumAnimation();
    }

    void TsumExit() {
        light.DOKill();
        jumpSequence.Kill();
        // Complete jumps the sequence to its end without its own AppendCallbacks, so the jump loop
        // is not started again.
        sequence.Complete();
        // Runs after Complete so its values override the end values that Complete applies to the
        // same objects.
        Reset();
        ScoreManager.Instance.TsumExit();
    }

    void ShowTsumAnimation() {
        // Parented under the canvas; the sounds below play even when no instance was created.
        var tsumSkillAnimation = Instantiate(tsumSkillAnimationPrefab, canvas.transform);
        if (null != tsumSkillAnimation) {
            tsumSkillAnimation.blockId = ScoreManager.Instance.GetScoreInfo().blockId;
            tsumSkillAnimation.skillLevel = CharacterCollection.Instance.CurrentCharacter.SkillLevel;
            tsumSkillAnimation.skillValue = CharacterCollection.Instance.CurrentCharacter.SkillValue;
            tsumSkillAnimation.transform.position = Vector3.zero;
            tsumSkillAnimation.StartSkill();
        }
        //播放技能声音
        SoundManager.SkillEnterSound(this);
        SoundManager.TsumSkillSound(this, ScoreManager.Instance.GetScoreInfo().blockId);
    }

    #region 最终奖励

    /// <summary>
    /// 最终奖励
    /// </summary>
    /// <param name="scoreInfo"></param>
    void FinalSkillReward(ScoreInfo scoreInfo, Action rewardFinishEvent) {
        this.rewardFinishEvent = rewardFinishEvent;
        progressImg.fillAmount = 0f;
        // Clears the fill, animations and ScoreManager's tsum state before listeners take over the
        // final reward.
        TsumExit();
        GameEvents.FinalSkillRewardEvent.Invoke(new FinalRewardInfo { scoreInfo = scoreInfo, selectBlock = SelectBlock, moveToSelect = MoveToSelect });
    }

    /// <summary>
    /// 把图片移动到选择中
    /// 选择完之后再移动到奖励中
    /// </summary>
    void MoveToSelect(Sprite sprite, Action onComplete) {
        microcosm_2.SetAlpha(1f);
        // Moves microcosm_2 to the world origin over one second, then swaps in the chosen sprite
        // at native size and 2x scale, and flashes before calling onComplete.
        microcosm_2.transform.DOMove(Vector3.zero, 1f).OnComplete(() => {
            microcosm_2.sprite = sprite;
            microcosm_2.SetNativeSize();
            microcosm_2.transform.localScale = Vector3.one * 2f;
            PlayFinalEffctImgAni(() => {
                onComplete?.Invoke();
            });
        });
    }

    void SelectBlock(List<Character> list, Action<int, Action> onComplete) {
        StartCoroutine(FinalSkillSelectBlock(list, onComplete));
    }

    IEnumerator FinalSkillSelectBlock(List<Character> characters, Action<int, Action> onComplete) {
        int index = -1;
        //直接把微缩星球放在这里，不动其位置。
        List<Character> list = characters.Clone();
        // The shuffle only affects which order the sprites cycle in below.
        list.Shuffle();
        WaitForSeconds seconds = new WaitForSeconds(0.1f);
        // Ten ticks 0.1 s apart show list[0..9 % Count]. With 3 characters the last index is 9,
        // and 9 % 3 = 0, so list[0] is the final sprite. The list must not be empty.
        for (int i = 0; i < 10; i++) {
            yield return seconds;
            microcosm_2.sprite = list[++index % list.Count].TsumAssetData.sprite;
        }
        PlayFinalEffctImgAni(() => {
            //先将石头透明；
            microcosm_2.DOFade(0f, 0.5f).SetDelay(0.5f);
            // Fires 0.5 s later, at the moment the delayed fade of microcosm_2 starts.
            Timer.Schedule(0.5f, () => {
                // Reports the ID of the character whose sprite was shown last; the finish action
                // chains on to rewardFinishEvent.
                onComplete?.Invoke(list[index % list.Count].ID, () => {
                    rewardFinishEvent?.Invoke();
                });
            }, this);
        });
    }

    void PlayFinalEffctImgAni(Action onComplete) {
        finalEffctImg.SetAlpha(1f);
        // Flashes to 50x over 0.25 s, then hides the image and restores scale one so the next
        // flash starts from the same state.
        finalEffctImg.transform.DOScale(50f, 0.25f).SetEase(Ease.OutCubic).OnComplete(() => {
            finalEffctImg.SetAlpha(0f);
            finalEffctImg.transform.localScale = Vector3.one;
            onComplete?.Invoke();
        });
    }

    void PlayFinalBeginAnimation(Action onComplete) {
        float duration = 0.25f;
        float duration2 = 0.3f;
        light.DOFade(1f, 0.3f);
        // Same charge animation as PlayTsumFullAnimation but without the sound, the pause and the
        // jump loop. It calls onComplete at the end and runs on scaled time through
        // SetUpdate(false).
        sequence = DOTween.Sequence().Append(tsumImg.transform.DOScale(bornScale * 1.3f, duration).SetEase(Ease.InBack)).AppendCallback(() => {
            //显示出技能进度条
            microcosmGroup.transform.localScale = Vector3.one * 4f;
        }).Join(tsumImg.transform.DOScale(bornScale, duration)).Join(microcosmGroup.DOFade(1f, duration2 / 2f)).Join(microcosmGroup.transform.DOScale(1f, duration2)).AppendCallback(() => {
            microcosm_2.transform.localScale = Vector3.one * microcosm_2_bronScale;
            microcosm_2.SetAlpha(1f);
        }).Join(effectImg.transform.DOScale(80f, duration * 1.5f).SetEase(Ease.OutCubic).OnComplete(() => {
            effectImg.transform.localScale = Vector3.zero;
        })).Join(microcosm_2.transform.DOScale(1f, duration).SetDelay(duration / 2f)).Join(microcosm_2.DOFade(0f, duration * 0.5f).SetDelay(duration)).Join(tsumImg.transform.DOScale(1.25f, 0.1f).SetDelay(duration / 2f)).Append(tsumImg.transform.DOScale(1f, 0.1f).SetEase(Ease.OutBack)).AppendCallback(() => {
            microcosmGroup.alpha = 0f;
        }).OnComplete(() => {
            onComplete?.Invoke();
        }).SetUpdate(false);
    }

    #endregion
}

/// <summary>
/// Payload of FinalSkillRewardEvent. A listener drives the reward by calling selectBlock with
/// candidate characters and a callback that receives the chosen ID and a finish action.
/// </summary>
public class FinalRewardInfo {
    public ScoreInfo scoreInfo;
    public Action<List<Character>, Action<int, Action>> selectBlock;
    public Action<Sprite, Action> moveToSelect;
}
