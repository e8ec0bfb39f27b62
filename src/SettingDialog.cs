/*
 * Settings panel for sound, music, feedback, rating and sharing. Start wires the buttons and sets
 * the icons from the is_quiet_sound and is_quiet_music flags saved in CPlayerPrefs. The sound
 * button flips the sound flag and SoundManager.isQuiet, then moves the music toggle the same way
 * through isQuietBGM, so both switch together. The other buttons open the contact page, the
 * RateUsDialog or PlatformUtils.ShareApp, and log the action with UserBehavior.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;


public class SettingDialog : Dialog {

    [SerializeField]
    private MButton btnClose = null;
    [SerializeField]
    private MButton btnSound = null;
    [SerializeField]
    private MButton btnMusic = null;
    [SerializeField]
    private MButton btnFeedBack = null;
    [SerializeField]
    private MButton btnRateUs = null;
    [SerializeField]
    private MButton btnShare = null;
    [SerializeField]
    private Image soundImg = null;
    [SerializeField]
    private Image musicImg = null;

    /// <summary>
    /// Set by ChangeSound just before ChangeMusic: true makes ChangeMusic start the music and false
    /// stops it. ChangeMusic then flips it to the new muted state, which ChangeSound reports as
    /// !isQuietBGM.
    /// </summary>
    bool isQuietBGM = false;

    public Sprite soundOn;
    public Sprite soundOff;

    public Sprite musicOn;
    public Sprite musicOff;

    // Use this for initialization
	void Start () {
        btnClose.onClick.AddListener(ClickClose);
        btnSound.onClick.AddListener(ChangeSound);
        btnFeedBack.onClick.AddListener(ClickFeedBack);
        btnRateUs.onClick.AddListener(ClickRateUs);
        btnShare.onClick.AddListener(ClickShare);

        SetSoundAndMusicFirstTime();
    }

    private void SetSoundAndMusicFirstTime()
    {
        // On the unmuted path the flag is written back as false; otherwise the saved true is
        // applied to SoundManager.
        if(CPlayerPrefs.GetBool("is_quiet_sound") == false)
        {
            SoundManager.isQuiet = false;
            CPlayerPrefs.SetBool("is_quiet_sound", false);
            soundImg.sprite = soundOn;
        }
        else
        {
            SoundManager.isQuiet = CPlayerPrefs.GetBool("is_quiet_sound");
            soundImg.sprite = soundOff;
        }
        soundImg.SetNativeSize();
        // The music icon follows its own saved flag, which can differ from the sound flag until
        // the sound button is pressed.
        musicImg.sprite = CPlayerPrefs.GetBool("is_quiet_music") ? musicOff : musicOn;
        musicImg.SetNativeSize();
    }

    void ChangeSound()
    {
        btnSound.PlayClickAnimation(() =>
        {
            if (CPlayerPrefs.GetBool("is_quiet_sound") == true)
            {
                SoundManager.isQuiet = false;
                soundImg.sprite = soundOn;
                CPlayerPrefs.SetBool("is_quiet_sound", false);

                isQuietBGM = true;
            }
            else
            {
                SoundManager.isQuiet = true;
                soundImg.sprite = soundOff;
                CPlayerPrefs.SetBool("is_quiet_sound", true);

                isQuietBGM = false;
            }
            soundImg.SetNativeSize();

            ChangeMusic();
            // Example: sound was muted, so it is unmuted and isQuietBGM becomes true. ChangeMusic
            // then plays the home music and resets the flag to false, so SettingsMusic receives
            // true.
            UserBehavior.Instance.SettingsMusic(!isQuietBGM);
        });
    }

    void ChangeMusic()
    {
        if (isQuietBGM)
        {
            SoundManager.PlayHomeMusic();
            isQuietBGM = false;
            musicImg.sprite = musicOn;
            CPlayerPrefs.SetBool("is_quiet_music", false);
        }
        else
        {
            SoundManager.StopHomeMusic();
            SoundManager.StopLevelMusic();
            isQuietBGM = true;
            musicImg.sprite = musicOff;
            CPlayerPrefs.SetBool("is_quiet_music", true);
        }
        musicImg.SetNativeSize();
    }

    void ClickFeedBack()
    {
        btnFeedBack.PlayClickAnimation(() =>
        {
            PlatformUtils.ContactUs();
        });

        UserBehavior.Instance.SettingsFeedback();
    }

    void ClickRateUs()
    {
        btnRateUs.PlayClickAnimation(() =>
        {
            DialogUtil.ShowDialog("RateUsDialog");

        });

        UserBehavior.Instance.SettingsRateUs();
    }

    void ClickShare()
    {
        btnShare.PlayClickAnimation(() =>
        {
            PlatformUtils.ShareApp();
        });

        UserBehavior.Instance.SettingsShare();
    }

    void ClickClose()
    {
        btnClose.PlayClickAnimation(() =>
        {
            Close();
        });
    }
}
