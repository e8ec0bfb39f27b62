/*
 * Plays the game's audio from one scene object: three background tracks kept mutually exclusive,
 * short effects played as one-shots on a single shared AudioSource, and rapid effects such as
 * connects and explosions played on pooled AudioSources kept in audioSourceCache. Awake loads the
 * static isQuiet flag from CPlayerPrefs. The flag blocks starting background music and every
 * effect routed through PlaySound, while the pooled effects check it in their own static entry
 * points. Most methods are static and do nothing when there is no instance. ExplodeSound keeps
 * static state between calls so it can step up through the explodes clips as a combo continues.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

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

    /// <summary>
    /// Only the play methods check this flag and the stop methods ignore it, so setting it does not
    /// silence music that is already playing.
    /// </summary>
    public static bool isQuiet = false;

    List<AudioSource> bgms;

    protected override void Awake()
    {
        base.Awake();
        // Used only by PauseBgm, so pausing covers exactly these three sources.
        bgms = new List<AudioSource>
        {
            homeBGM,
            levelBGM,
            feverBGM
        };
        isQuiet = CPlayerPrefs.GetBool("is_quiet_sound", false);
        Instance.homeBGM.volume = 0.8f;
    }

    public static void PauseBgm()
    {
        if (Instance)
        {
            // Only sources that are playing get paused, so a stopped track is not moved into a
            // paused state.
            Instance.bgms.ForEach(x =>
            {
                if (x.isPlaying)
                {
                    x.Pause();
                }
            });
        }
    }
    public static void UnPaseBgm(bool isFever)
    {
        if (Instance)
        {
            // UnPause resumes a paused track. A track that was stopped rather than paused is still
            // not playing afterwards, so it is started from the beginning, which also stops the
            // other tracks and respects isQuiet.
            if (isFever)
            {
                Instance.feverBGM.UnPause();
                if (!Instance.feverBGM.isPlaying)
                {
                    PlayFeverMusic();
                }
            }
            else
            {
                Instance.levelBGM.UnPause();
                if (!Instance.levelBGM.isPlaying)
                {
                    PlayLevelMusic();
                }
            }

        }
    }

    void PlaySound(AudioClip clip, float volumeScale = 1)
    {
        if (isQuiet)
            return;
        // All PlaySound clips share this source, and PlayOneShot lets them overlap instead of
        // cutting each other off.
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
        string id = "audio_source";
        // Takes an idle pooled object if one exists; otherwise creates a child object with its own
        // AudioSource.
        var sourceObject = audioSourceCache.PopCache(id);
        AudioSource source;
        if (!sourceObject)
        {
            sourceObject = new GameObject("ReuseAudioSource");
            sourceObject.transform.parent = this.transform;
            source = sourceObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
        }
        else
        {
            source = sourceObject.GetComponent<AudioSource>();
        }
        source.clip = clip;
        source.PlayOneShot(clip, volumeScale);

        // The object returns to the pool 0.1 seconds after the clip ends, so the same source is
        // not handed out again while its clip is still playing, and overlapping calls each get
        // their own source.
        Timer.Schedule(clip.length + 0.1f, () =>
        {
            audioSourceCache.SaveCache(id, sourceObject);
        }, this);
    }

    bool isReuseSoundPlayable = true;
    public IEnumerator PlayReusableSoundCoroutine(AudioClip clip, float volumeScale = 1)
    {
        // Acts as a gate. After one sound starts, later calls wait frame by frame until 0.05
        // seconds have passed, so pooled sounds start at most about 20 times per second and
        // waiting calls proceed one at a time.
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

    public static void PlayHomeMusic()
    {
        if (isQuiet)
            return;
        if (Instance != null)
        {
            StopLevelMusic();
            StopFeverMusic();
            // The isPlaying check keeps a repeated call from restarting the track from the
            // beginning.
            if (!Instance.homeBGM.isPlaying)
            {
                Instance.homeBGM.Play();
            }
        }
    }
    public static void StopHomeMusic()
    {
        if (Instance != null)
        {
            // Stopping the home track also stops the other two, so PlayLevelMusic and
            // PlayFeverMusic end with only their own track running.
            StopLevelMusic();
            StopFeverMusic();
            if (Instance.homeBGM.isPlaying)
            {
                Instance.homeBGM.Stop();
            }
        }
    }

    public static void PlayLevelMusic()
    {
        if (isQuiet)
            return;
        if (Instance != null)
        {
            StopHomeMusic();
            StopFeverMusic();
            if (!Instance.levelBGM.isPlaying)
            {
                Instance.levelBGM.Play();
            }
        }
    }
    public static void StopLevelMusic()
    {
        if (Instance != null && Instance.levelBGM.isPlaying)
        {
            Instance.levelBGM.Stop();
        }
    }
    public static void PlayFeverMusic()
    {
        if (isQuiet)
            return;
        if (Instance != null)
        {
            StopHomeMusic();
            StopLevelMusic();
            if (!Instance.feverBGM.isPlaying)
            {
                Instance.feverBGM.Play();
            }
        }
    }
    public static void StopFeverMusic()
    {
        if (Instance != null && Instance.feverBGM.isPlaying)
        {
            Instance.feverBGM.Stop();
        }
    }

    public static void ClickSound()
    {
        if (Instance != null)
        {
            Instance.PlaySound(Instance.click, 3);
        }
    }
    public static void ReadySound()
    {
        if (Instance != null)
        {
            Instance.PlaySound(Instance.ready);
        }
    }
    public static void GoSound()
    {
        if (Instance != null)
        {
            Instance.PlaySound(Instance.go);
        }
    }
    public static void TimeupSound()
    {
        if (Instance != null)
        {
            Instance.PlaySound(Instance.timeup);
        }
    }
    public static void CoinSound()
    {
        if (Instance != null)
        {
            // Reuses the first explosion clip, which ExplodeSound skips when there are at least
            // two clips.
            Instance.PlaySound(Instance.explodes[0]);
        }
    }

    public static void ConnectSound(MonoBehaviour mono)
    {
        if (isQuiet)
            return;
        if (Instance != null)
        {
            // Needs a caller MonoBehaviour to run the queueing coroutine; the connect clip plays
            // at volume scale 2.
            mono.StartCoroutine(Instance.PlayReusableSoundCoroutine(Instance.connect, 2));
        }
    }
    /// <summary>
    /// Explosion state shared across calls: the last clip index used, how often the top clip was
    /// reached on a new combo value, the last combo value, and whether the next new combo should
    /// restart the sequence.
    /// </summary>
    static int lastExplodeSoundIndex = 0;
    static int explodeSoundReachHighCount = 0;
    public static int lastComobo = 0;
    static bool isNeedReset = false;
    public static void ExplodeSound(MonoBehaviour mono, int index, int combos)
    {
        if (isQuiet)
            return;
        if (Instance != null)
        {
            // A pending reset only applies once the combo value changes again, so further calls
            // with the same combo keep playing the top clip.
            if (isNeedReset && lastComobo != combos)
            {
                explodeSoundReachHighCount = 0;
                lastExplodeSoundIndex = 0;
                isNeedReset = false;
            }
            // Steps one clip up from the previous call, so the sequence starts at index 1. Example
            // with four clips and combos 1, 1, 1, 1: indices 1, 2, 3, 3.
            int clipIndex = lastExplodeSoundIndex + 1;
            if (clipIndex >= Instance.explodes.Length - 1)
            {
                clipIndex = Instance.explodes.Length - 1;
                // Reaching the top on a different combo value than the previous call flags a
                // reset; e.g. after the top is hit with combos 2, a following call with combos 3
                // starts again at index 1.
                if (lastComobo != combos)
                {
                    explodeSoundReachHighCount++;
                    if (explodeSoundReachHighCount >= 1)
                    {
                        //重置
                        isNeedReset = true;
                    }
                }
            }
            lastExplodeSoundIndex = clipIndex;
            lastComobo = combos;
            mono.StartCoroutine(Instance.PlayReusableSoundCoroutine(Instance.explodes[clipIndex], 0.6f));
        }
    }

    /// <summary>
    /// Clears the explosion sequence so the next ExplodeSound starts at clip index 1.
    /// </summary>
    public static void Reset()
    {
        explodeSoundReachHighCount = 0;
        lastExplodeSoundIndex = 0;
        isNeedReset = false;
        lastComobo = 0;
    }

    public static void FeverExplodeSound(MonoBehaviour mono)
    {
        if (isQuiet)
            return;
        if (Instance != null)
        {
            mono.StartCoroutine(Instance.PlayReusableSoundCoroutine(Instance.explodes_fever, 0.6f));
        }
    }

    public static void BubbleExplodeSound(MonoBehaviour mono)
    {
        if (Instance != null)
        {
            Instance.PlaySound(Instance.bubbleExplode, 2);
        }
    }

    public static void BubbleCreateSound(MonoBehaviour mono)
    {
        if (Instance != null)
        {
            Instance.PlaySound(Instance.bubbleCreate);
        }
    }

    public static void FullSkillSound(MonoBehaviour mono)
    {
        if (Instance != null)
        {
            Instance.PlaySound(Instance.fullSkill, 2);
        }
    }

    public static void SkillEnterSound(MonoBehaviour mono)
    {
        if (Instance != null)
        {
            Instance.PlaySound(Instance.skillEnter);
        }
    }

    public static void TsumSkillSound(MonoBehaviour mono, int type)
    {
        if (Instance != null)
        {
            // Plays the first entry whose blockId equals type; if none matches, nothing plays.
            var s = System.Array.Find(Instance.skillSounds, x => x.blockId == type);
            if (s != null)
            {
                Instance.PlaySound(s.skillSound);
            }
        }
    }



    public static void UpGradeSound()
    {
        if (Instance != null)
        {
            Instance.PlaySound(Instance.upGrade);
        }
    }

    public static void NewRecordSound()
    {
        if (Instance != null)
        {
            Instance.PlaySound(Instance.newRecord);
        }
    }

    public static void GameBeginSound()
    {
        if (Instance != null)
        {
            Instance.PlaySound(Instance.gameBegin, 2);
        }
    }

    public static void FinishCollectSound()
    {
        if (Instance != null)
        {
            Instance.PlaySound(Instance.finishCollect);
        }
    }

    public static void EnergyBuckleSound()
    {
        if (Instance != null)
        {
            Instance.PlaySound(Instance.energyBuckle);
        }
    }


    /// <summary>
    /// Returns the clip length in seconds even when isQuiet suppresses playback; 0 when there is no
    /// instance.
    /// </summary>
    public static float EnterFeverSound()
    {
        if (Instance != null)
        {
            Instance.PlaySound(Instance.enterFever);
            return Instance.enterFever.length;
        }
        return 0;
    }

    /// <summary>
    /// Pool of idle reusable-sound objects, all stored under the key "audio_source".
    /// </summary>
    public MemoryCache audioSourceCache = new MemoryCache();
}
