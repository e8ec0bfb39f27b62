using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays background music and sound effects through one scene-wide instance. Only one of the three
/// music tracks plays at a time, and the mute flag is shared by every caller.
/// </summary>
public class SoundManager : MonoSingleton<SoundManager>
{
    [SerializeField]
    public AudioSource homeBGM;
    [SerializeField]
    public AudioSource levelBGM;
    [SerializeField]
    public AudioSource feverBGM;

    [SerializeField]
    AudioSource soundEffect;
    [SerializeField]
    AudioClip click;
    [SerializeField]
    AudioClip ready;
    [SerializeField]
    AudioClip go;
    [SerializeField]
    AudioClip connect;
    [SerializeField]
    AudioClip timeup;
    [SerializeField]
    AudioClip triggerSkill;
    [SerializeField]
    AudioClip fullSkill;
    [SerializeField]
    AudioClip[] explodes;
    [SerializeField]
    AudioClip explodes_fever;
    [SerializeField]
    AudioClip bubbleExplode;
    [SerializeField]
    AudioClip bubbleCreate;
    [SerializeField]
    AudioClip enterFever;
    [SerializeField]
    AudioClip skillEnter;
    [SerializeField]
    AudioClip gameBegin;
    [SerializeField]
    AudioClip upGrade;
    [SerializeField]
    AudioClip finishCollect;
    [SerializeField]
    AudioClip newRecord;
    [SerializeField]
    AudioClip energyBuckle;
    [SerializeField]
    SkillSound[] skillSounds;

    public static bool isQuiet = false;

    List<AudioSource> bgms;

    protected override void Awake()
    {
        base.Awake();
        // PauseBgm walks this list, so any music source not added here keeps playing during a
        // pause.
        bgms = new List<AudioSource>
        {
            homeBGM,
            levelBGM,
            feverBGM
        };
        // The mute flag is read once at startup. A later change must assign isQuiet directly, or
        // it takes effect only after a restart.
        isQuiet = CPlayerPrefs.GetBool("is_quiet_sound", false);
        MonoSingleton<SoundManager>.Instance.homeBGM.volume = 0.8f;
    }

    public static void PauseBgm()
    {
        if (MonoSingleton<SoundManager>.Instance)
        {
            MonoSingleton<SoundManager>.Instance.bgms.ForEach(x =>
            {
                if (x.isPlaying)
                {
                    x.Pause();
                }
            });
        }
    }
    /// <summary>
    /// UnPause only resumes a source that was paused. If the track was stopped or never started, it
    /// is still not playing afterwards, so it is started from the beginning. Starting it this way
    /// also stops the other tracks.
    /// </summary>
    public static void UnPaseBgm(bool isFever)
    {
        if (MonoSingleton<SoundManager>.Instance)
        {
            if (isFever)
            {
                MonoSingleton<SoundManager>.Instance.feverBGM.UnPause();
                if (!MonoSingleton<SoundManager>.Instance.feverBGM.isPlaying)
                {
                    PlayFeverMusic();
                }
            }
            else
            {
                MonoSingleton<SoundManager>.Instance.levelBGM.UnPause();
                if (!MonoSingleton<SoundManager>.Instance.levelBGM.isPlaying)
                {
                    PlayLevelMusic();
                }
            }

        }
    }

    /// <summary>
    /// Every effect shares one source. PlayOneShot lets clips overlap instead of cutting each other
    /// off. When muted, the effect is dropped, not queued.
    /// </summary>
    void PlaySound(AudioClip clip, float volumeScale = 1)
    {
        if (isQuiet)
            return;
        soundEffect.clip = clip;
        soundEffect.PlayOneShot(clip, volumeScale);
    }

    /// <summary>
    /// 用AudioSurce播放声音，循环使用，解决播放声音时频繁创建AudioSource引起的性能开销
    /// </summary>
    /// <param name="clip"></param>
    /// <param name="volumeScale"></param>
    public void PlayReusableSound(AudioClip clip, float volumeScale = 1)
    {
        // Every pooled source is stored under this one id, so any idle source can be reused for
        // any clip.
        string id = "audio_source";
        var go = audioSourceCache.PopCache(id);
        AudioSource source;
        // The cache is empty, or every source is still busy, so a new child source is created.
        // playOnAwake is off so the source makes no sound when it is created.
        if (!go)
        {
            go = new GameObject("ReuseAudioSource");
            go.transform.parent = this.transform;
            source = go.AddComponent<AudioSource>();
            source.playOnAwake = false;
        }
        else
        {
            source = go.GetComponent<AudioSource>();
        }
        source.clip = clip;
        source.PlayOneShot(clip, volumeScale);

        // The source goes back to the pool only after the clip has finished, with a 0.1 s margin.
        // This keeps a reused source from cutting off a clip that is still playing. Example: a 0.4
        // s clip returns its source after 0.5 s.
        Timer.Schedule(clip.length + 0.1f, () =>
        {
            audioSourceCache.SaveCache(id, go);
        }, this);
    }

    bool isReuseSoundPlayable = true;
    /// <summary>
    /// Starts at most one pooled sound per 0.05 s. Callers that arrive sooner wait frame by frame,
    /// so a burst of explosions is spread out rather than stacked at the same instant.
    /// </summary>
    public IEnumerator PlayReusableSoundCoroutine(AudioClip clip, float volumeScale = 1)
    {
        while (!isReuseSoundPlayable)
        {
            yield return new WaitForEndOfFrame();
        }
        isReuseSoundPlayable = false;
        PlayReusableSound(clip, volumeScale);

        Timer.Schedule(0.05f, () =>
        {
            isReuseSoundPlayable = true;
        }, this);
    }

    /// <summary>
    /// The other two tracks are stopped first. The home track is started only if it is not already
    /// playing, so calling this again does not restart it.
    /// </summary>
    public static void PlayHomeMusic()
    {
        if (isQuiet)
            return;
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            StopLevelMusic();
            StopFeverMusic();
            if (!MonoSingleton<SoundManager>.Instance.homeBGM.isPlaying)
            {
                MonoSingleton<SoundManager>.Instance.homeBGM.Play();
            }
        }
    }
    /// <summary>
    /// This also stops the level and fever tracks, so it silences all music.
    /// </summary>
    public static void StopHomeMusic()
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            StopLevelMusic();
            StopFeverMusic();
            if (MonoSingleton<SoundManager>.Instance.homeBGM.isPlaying)
            {
                MonoSingleton<SoundManager>.Instance.homeBGM.Stop();
            }
        }
    }

    public static void PlayLevelMusic()
    {
        if (isQuiet)
            return;
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            // StopHomeMusic also stops the fever track, so the next line only repeats that stop.
            StopHomeMusic();
            StopFeverMusic();
            if (!MonoSingleton<SoundManager>.Instance.levelBGM.isPlaying)
            {
                MonoSingleton<SoundManager>.Instance.levelBGM.Play();
            }
        }
    }
    public static void StopLevelMusic()
    {
        if (MonoSingleton<SoundManager>.Instance != null && MonoSingleton<SoundManager>.Instance.levelBGM.isPlaying)
        {
            MonoSingleton<SoundManager>.Instance.levelBGM.Stop();
        }
    }
    public static void PlayFeverMusic()
    {
        if (isQuiet)
            return;
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            StopHomeMusic();
            StopLevelMusic();
            if (!MonoSingleton<SoundManager>.Instance.feverBGM.isPlaying)
            {
                MonoSingleton<SoundManager>.Instance.feverBGM.Play();
            }
        }
    }
    public static void StopFeverMusic()
    {
        if (MonoSingleton<SoundManager>.Instance != null && MonoSingleton<SoundManager>.Instance.feverBGM.isPlaying)
        {
            MonoSingleton<SoundManager>.Instance.feverBGM.Stop();
        }
    }

    public static void ClickSound()
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            // Clicks are played at three times the normal volume scale.
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.click, 3);
        }
    }
    public static void ReadySound()
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.ready);
        }
    }
    public static void GoSound()
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.go);
        }
    }
    public static void TimeupSound()
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.timeup);
        }
    }
    public static void CoinSound()
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            // Coin pickups reuse the first explosion clip. The combo explosion sequence below
            // starts at the second clip.
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.explodes[0]);
        }
    }

    /// <summary>
    /// This checks the mute flag itself because it goes through the pooled path, which ignores
    /// isQuiet.
    /// </summary>
    public static void ConnectSound(MonoBehaviour mono)
    {
        if (isQuiet)
            return;
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            mono.StartCoroutine(MonoSingleton<SoundManager>.Instance.PlayReusableSoundCoroutine(MonoSingleton<SoundManager>.Instance.connect, 2));
        }
    }
    static int lastExplodeSoundIndex = 0;
    static int explodeSoundReachHighCount = 0;
    public static int lastComobo = 0;
    static bool isNeedReset = false;
    /// <summary>
    /// The pitch of the explosion sound climbs with each call. Each call moves one clip further
    /// through explodes, starting at the second clip and holding at the last one. Example with 5
    /// clips: calls give indices 1, 2, 3, 4, 4, 4 …
    /// </summary>
    public static void ExplodeSound(MonoBehaviour mono, int index, int combos)
    {
        if (isQuiet)
            return;
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            // The sequence returns to the start only after it has reached the top and a new combo
            // value arrives. Calls within the same combo keep holding at the top clip.
            if (isNeedReset && SoundManager.lastComobo != combos)
            {
                explodeSoundReachHighCount = 0;
                lastExplodeSoundIndex = 0;
                isNeedReset = false;
            }
            int index1 = lastExplodeSoundIndex + 1;
            // Reaching the top with a combo value different from the last call arms the reset.
            // Because the threshold is 1, the first such call arms it.
            if (index1 >= MonoSingleton<SoundManager>.Instance.explodes.Length - 1)
            {
                index1 = MonoSingleton<SoundManager>.Instance.explodes.Length - 1;
                if (SoundManager.lastComobo != combos)
                {
                    explodeSoundReachHighCount++;
                    if (explodeSoundReachHighCount >= 1)
                    {
                        //重置
                        isNeedReset = true;
                    }
                }
            }
            lastExplodeSoundIndex = index1;
            SoundManager.lastComobo = combos;
            mono.StartCoroutine(MonoSingleton<SoundManager>.Instance.PlayReusableSoundCoroutine(MonoSingleton<SoundManager>.Instance.explodes[index1], 0.6f));
        }
    }

    /// <summary>
    /// Clears the explosion sequence state so the next explosion starts again from the second clip.
    /// This is meant to be called between rounds.
    /// </summary>
    public static void Reset()
    {
        explodeSoundReachHighCount = 0;
        lastExplodeSoundIndex = 0;
        isNeedReset = false;
        SoundManager.lastComobo = 0;
    }

    public static void FeverExplodeSound(MonoBehaviour mono)
    {
        if (isQuiet)
            return;
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            mono.StartCoroutine(MonoSingleton<SoundManager>.Instance.PlayReusableSoundCoroutine(MonoSingleton<SoundManager>.Instance.explodes_fever, 0.6f));
        }
    }

    public static void BubbleExplodeSound(MonoBehaviour mono)
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.bubbleExplode, 2);
        }
    }

    public static void BubbleCreateSound(MonoBehaviour mono)
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.bubbleCreate);
        }
    }

    public static void FullSkillSound(MonoBehaviour mono)
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.fullSkill, 2);
        }
    }

    public static void SkillEnterSound(MonoBehaviour mono)
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.skillEnter);
        }
    }

    public static void TsumSkillSound(MonoBehaviour mono, int type)
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            // No entry for this block id means no sound. Array.Find returns null and the call is
            // skipped.
            var s = System.Array.Find(MonoSingleton<SoundManager>.Instance.skillSounds, x => x.blockId == type);
            if (s != null)
            {
                MonoSingleton<SoundManager>.Instance.PlaySound(s.skillSound);
            }
        }
    }



    public static void UpGradeSound()
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.upGrade);
        }
    }

    public static void NewRecordSound()
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.newRecord);
        }
    }

    public static void GameBeginSound()
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.gameBegin, 2);
        }
    }

    public static void FinishCollectSound()
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.finishCollect);
        }
    }

    public static void EnergyBuckleSound()
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.energyBuckle);
        }
    }


    /// <summary>
    /// Returns the clip length in seconds so the caller can wait for the jingle to finish. This
    /// length is returned even when muted. It is 0 only when no instance exists.
    /// </summary>
    public static float EnterFeverSound()
    {
        if (MonoSingleton<SoundManager>.Instance != null)
        {
            MonoSingleton<SoundManager>.Instance.PlaySound(MonoSingleton<SoundManager>.Instance.enterFever);
            return MonoSingleton<SoundManager>.Instance.enterFever.length;
        }
        return 0;
    }

    public MemoryCache audioSourceCache = new MemoryCache();
}
