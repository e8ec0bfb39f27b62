/*
 * Implements a pause menu loaded from Resources. Start pauses the background music, wires the four
 * buttons and sets the sound icon from the stored "is_quiet_sound" flag. Continue and the back key
 * restore Time.timeScale to 1 and close the dialog. Closing resumes the music with the current
 * fever state, unless isQuietBGM is set. The sound button toggles the stored sound flag and,
 * through ChangeMusic, the "is_quiet_music" flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;

public class PauseDialog : Dialog {
	[SerializeField]
	private MButton homeBtn;
	[SerializeField]
	private MButton continueBtn;
	[SerializeField]
	private MButton tryBtn;
	[SerializeField]
	private MButton soundBtn;

	/// <summary>
	/// Stops the home navigation from running twice when clicks are repeated.
	/// </summary>
	private bool isClicked;
	List<MButton> buttons;
	[SerializeField]
	private Image soundImg;

	/// <summary>
	/// After each sound toggle this ends up matching the new muted state, and Close reads it to
	/// decide whether to resume the music.
	/// </summary>
	private bool isQuietBGM;
	public Sprite soundOn;
	public Sprite soundOff;

	public static PauseDialog ShowDialog (){
		var dialog = Instantiate(Resources.Load<PauseDialog>("Prefabs/Dialogs/PauseDialog"));
		dialog.Show ();
		return dialog;
	}

	public override void Show ()
	{
		base.Show ();
	}
	// Use this for initialization
	void Start () 
	{
		SoundManager.PauseBgm ();
		
		buttons =  new List<MButton>(){homeBtn,continueBtn,tryBtn};
	
		homeBtn.onClick.AddListener(OnHomeBtnClick);
		continueBtn.onClick.AddListener (OnContinueClick);
		tryBtn.onClick.AddListener (OnTryBtnClick);
		soundBtn.onClick.AddListener (ChangeSound);

		SetSoundAndMusicFirstTime ();
	}

	void OnDestroy()
	{
		homeBtn.onClick.RemoveListener(OnHomeBtnClick);
		continueBtn.onClick.RemoveListener (OnContinueClick);
		tryBtn.onClick.RemoveListener (OnTryBtnClick);
	}

	void OnHomeBtnClick()
	{
		homeBtn.PlayClickAnimation (() => {
			if (isClicked) {
				return;
			}
			isClicked = true;
			// Time.timeScale is set back to 1 before leaving the scene.
			Time.timeScale = 1;
			SceneNavigator.GoHome ();

		});
	}

	void OnContinueClick()
	{
		continueBtn.PlayClickAnimation(()=>{
			Time.timeScale = 1;
			Close ();
		});
	}

	void OnTryBtnClick()
	{
		tryBtn.PlayClickAnimation(()=>{
			DialogUtil.ShowDialog ("PlayDialog");
		});
	}

	public override void Close ()
	{
		base.Close ();
		if (!isQuietBGM) {
			SoundManager.UnPaseBgm (ScoreManager.Instance.GetScoreInfo ().isFever);
		}
	}
	private void SetSoundAndMusicFirstTime()
	{
		// When the flag is missing or false, false is written explicitly and the "on" icon is
		// shown.
		if (!CPlayerPrefs.GetBool ("is_quiet_sound", false)) {
			SoundManager.isQuiet = false;
			CPlayerPrefs.SetBool ("is_quiet_sound", false);
			soundImg.sprite = soundOn;
		} else {
			SoundManager.isQuiet = CPlayerPrefs.GetBool ("is_quiet_sound",false);
			soundImg.sprite = soundOff;
		}
		soundImg.SetNativeSize ();	
	}

	void ChangeSound()
	{
		soundBtn.PlayClickAnimation (() => {
			// Traces: unmuting sets isQuietBGM true, and ChangeMusic flips it to false and stores
			// music on. Muting sets it false, and ChangeMusic stops the music, flips it to true
			// and stores music off.
			if (CPlayerPrefs.GetBool ("is_quiet_sound", false)) {
				SoundManager.isQuiet = false;
				soundImg.sprite = soundOn;
				CPlayerPrefs.SetBool ("is_quiet_sound", false);
				isQuietBGM = true;
			} else {
				SoundManager.isQuiet = true;
				soundImg.sprite = soundOff;
				CPlayerPrefs.SetBool ("is_quiet_sound", true);
				isQuietBGM = false;
			}
			soundImg.SetNativeSize ();
			ChangeMusic ();
			// Receives true when music is on after ChangeMusic.
			UserBehavior.Instance.SettingsMusic(!isQuietBGM);
		});
	}
		
	void ChangeMusic()
	{
		if (isQuietBGM) {
			isQuietBGM = false;
			CPlayerPrefs.SetBool ("is_quiet_music", false);
		} else {
			SoundManager.StopHomeMusic ();
			SoundManager.StopLevelMusic();
			isQuietBGM = true;
			CPlayerPrefs.SetBool ("is_quiet_music",true);
		}
	}

	/// <summary>
	/// The back key behaves like Continue, and returning true marks the event as handled.
	/// </summary>
	protected override bool HandleBackEvent()
	{
		OnContinueClick();
		return true;
	}
}
