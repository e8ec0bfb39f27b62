/*
 * Runs a one-character reveal after a chest opens. Show records whether the character was already
 * collected and, for a new one, calls OpenBox at once. It then fills the spec card and sprite,
 * shrinks the reveal elements to zero scale and hooks the chest animator's completion callback. A
 * tap fires the chest's Open trigger once. When OpenChestAnim reports completion, a chained
 * DOTween timeline plays a white flash, a light burst, the character pop, and the panels sliding
 * and shaking, then brings in the spec panel and OK button. For an already-collected character,
 * OpenBox runs only after that timeline ends, and the spec card is refreshed with the result.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class OpenChestDialog : Dialog<OpenChestDialogContext> {
	public RectTransform bgLightGroupRect;
	public RectTransform scoreLightRect;
	public RectTransform characterRect;
	public RectTransform chestOpendedRect;
	public Animator chestAnim;
	public Image whiteMask;
	public RectTransform topRect;
	public RectTransform bottomRect_1;
	public RectTransform bottomRect_2;
	public ParticleSystem[] characterParticleArray;
	public RectTransform getCharacterRect;
	public Button tapTopOpenButton;
	public TextMeshProUGUI tapTopOpenText;
	public Button okButton;
	public RectTransform characterSpecRectTransform;
	public CharacterSpec characterSpec;
	private RectTransform okButtonRectTransform;
	private OpenChestAnim openChestAnim;

	/// <summary>
	/// Guards OnTap so the Open trigger and the tap-text fade run only once.
	/// </summary>
	private bool isOpened = false;
	/// <summary>
	/// Set once in Show; OnOpenChest later reads it to decide whether OpenBox still has to be
	/// called.
	/// </summary>
	private bool isNewCharacter = false;
	private Character luckCharacter = null;

	public static void ShowDialog(int characterId)
	{
		DialogUtil.ShowDialogWithContext<OpenChestDialogContext> ("OpenChestDialog", new OpenChestDialogContext(){
			CharacterId = characterId
		});
	}

	public override void Show ()
	{
		base.Show ();
		// Read before any OpenBox call, so the flag reflects the collection state before this
		// opening.
		isNewCharacter = !CharacterCollection.Instance.IsCharacterCollected (dialogContext.CharacterId);
		if (isNewCharacter) {
			CharacterCollection.Instance.OpenBox (dialogContext.CharacterId);
		}
		this.luckCharacter = CharacterCollection.Instance.GetCollectedCharacter (dialogContext.CharacterId);
		characterSpec.Init (isNewCharacter,luckCharacter);
		// Falls back to the regular sprite when no big sprite is assigned.
		this.characterRect.GetComponent<Image> ().sprite = ((luckCharacter.TsumAssetData.bigSprite == null) ? luckCharacter.TsumAssetData.sprite : luckCharacter.TsumAssetData.bigSprite);
		this.openChestAnim = this.chestAnim.gameObject.GetComponent<OpenChestAnim> ();
		// Without this hook the reveal never starts, because only the chest animation's completion
		// calls PlayCharacterAnim.
		this.openChestAnim.OnOpenComplete = this.OnOpenChestComplete;
		this.okButtonRectTransform = this.okButton.GetComponent<RectTransform> ();
		// Everything starts at scale zero so the later DOScale tweens grow it into view.
		characterRect.localScale = Vector3.zero;
		characterSpecRectTransform.localScale = Vector3.zero;
		okButtonRectTransform.localScale = Vector3.zero;
		getCharacterRect.localScale = Vector3.zero;
		// The light starts fully transparent; zoomOutSeq fades it to 1.
		CustomUtil.SetGroupAlpha(this.scoreLightRect.gameObject,0f);
	}

	public void OnTap()
	{
		if (!isOpened) {
			isOpened = true;
			PlayOpenChestAnim ();
		}
	}
	private void PlayOpenChestAnim()
	{
		chestAnim.SetTrigger ("Open");
		// The tap text grows to 2x and fades out over 0.5 s, and the button is destroyed once that
		// finishes.
		DOTween.Sequence ().Append (tapTopOpenText.GetComponent<RectTransform> ().DOScale (2f, 0.5f).SetEase (Ease.InBounce))
			.Join (tapTopOpenText.DOFade (0f, 0.5f).SetEase (Ease.InBounce))
			.OnComplete (() => {
			Destroy (tapTopOpenButton.gameObject);
		});
	}
	public void OnOpenChestComplete()
	{
		this.chestAnim.gameObject.SetActive (false);
		this.chestOpendedRect.gameObject.SetActive (true);
		PlayCharacterAnim ();
	}
	private void PlayCharacterAnim()
	{
		// Grows the character to 0.9 while fading it in, then turns its particles on; zoomOutSeq
		// inserts this at 0.6 s.
		Sequence itemZoomOutSeq = DOTween.Sequence ()
			.Append (characterRect.DOScale (0.9f, 0.5f).SetEase (Ease.OutBounce))
			.Join (characterRect.GetComponent<Image> ().DOFade (1f, 0.5f).SetEase (Ease.OutBounce))
			.AppendCallback (() => {
				foreach(var p in characterParticleArray) p.gameObject.SetActive(true);
			});

		// Timing trace: the mask fades in by 0.2 s, and a 0.25 s wait moves the light tweens to
		// 0.45–1.35 s. The inserted character pop runs 0.6–1.1 s. After a 1 s pause (to 2.35 s),
		// the chest shrinks while the character pulses, and getCharacterRect grows after the
		// longest of those ends.
		Sequence zoomOutSeq = DOTween.Sequence ()
			.Append (whiteMask.DOFade (1f, 0.2f).SetEase (Ease.OutQuint))
			.AppendCallback (() => {
				characterRect.gameObject.SetActive (true);
				UnityUtil.SetAlpha (characterRect.GetComponent<Image> (), 0);
				characterRect.localScale = Vector3.zero;
				// Started on its own rather than appended, so the mask fade-out overlaps the
				// following wait and light tweens.
				whiteMask.DOFade (0, 0.35f).SetEase (Ease.InCubic);
			}).AppendInterval (0.25f)
			.Append (this.scoreLightRect.GetComponent<RectTransform> ().DOScale (1.75f, 0.9f).SetEase (Ease.OutBack,3f))
			.Join (CustomUtil.DoGroupFade (this.scoreLightRect.gameObject, 1f, 0.9f).SetEase (Ease.OutBack,3))
			.Insert (0.6f, itemZoomOutSeq)
			.AppendInterval (1)
			.Append (this.chestOpendedRect.DOScale(0f, 0.3f).SetEase (Ease.Flash))
			.Join (this.chestOpendedRect.GetComponent<Image> ().DOFade(0f, 0.3f).SetEase (Ease.Flash))
			.Join (this.characterRect.DOScale (1f, 0.2f).SetUpdate(true).SetLoops (2, LoopType.Yoyo))
			.Append (this.getCharacterRect.DOScale (1f, 0.2f))
			.OnComplete (() => {
				this.whiteMask.gameObject.SetActive (false);
			});

		// Slides bottomRect_1 to Y 0 first, then bottomRect_2 and topRect together.
		Sequence panelsMoveSeq = DOTween.Sequence ()
			.Append (this.bottomRect_1.DOAnchorPosY (0, 0.30f).SetEase (Ease.OutBack))
			.Append (this.bottomRect_2.DOAnchorPosY (0, 0.30f).SetEase (Ease.OutBack))
			.Join (this.topRect.DOAnchorPosY (0, 0.30f).SetEase (Ease.OutBack));

		// Each yoyo moves 60 units out and back in 0.25 s, with topRect going the opposite way
		// from bottomRect_2.
		Sequence panelsShakeSeq = DOTween.Sequence ()
			.Append (this.bottomRect_1.DOAnchorPosY (60f, 0.125f).SetLoops (2, LoopType.Yoyo).SetUpdate(true))
			.Append (this.bottomRect_2.DOAnchorPosY (60f, 0.125f).SetLoops (2, LoopType.Yoyo).SetUpdate(true))
			.Join (this.topRect.DOAnchorPosY (-60f, 0.125f).SetLoops (2, LoopType.Yoyo).SetUpdate(true));

		// Order: reveal, panel slide, ShowPanel (its tweens run alongside), shake, a 1 s pause,
		// then OnOpenChest.
		DOTween.Sequence ()
			.Append (zoomOutSeq)
			.Append (panelsMoveSeq)
			.AppendCallback (() => {
				ShowPanel();
			})
			.Append (panelsShakeSeq)
			.AppendInterval(1)
			.OnComplete(OnOpenChest);
	}

	public void ShowPanel (){
		// The spec panel bounces up from 0.3. The OK button stays at the zero scale set in Show
		// until the spec tween ends.
		characterSpecRectTransform.localScale = new Vector2 (0.3f, 0.3f);
		characterSpecRectTransform.gameObject.SetActive(true);
		DOTween.Sequence ()
			.Append (this.characterSpecRectTransform.DOScale(1f, 0.3f).SetEase(Ease.OutBounce))
			.AppendCallback(()=>{
				okButtonRectTransform.localScale = new Vector2(0.3f,0.3f);
			})
			.Append(this.okButtonRectTransform.DOScale(1f, 0.3f).SetEase(Ease.OutBounce));
	}

	public void OnOkClick()
	{
		Close ();
	}

	private void OnOpenChest()
	{
		// New characters were opened in Show. Repeated ones are opened only now, after the
		// animation, and the spec card gets the re-fetched character.
		if (!isNewCharacter) {
			CharacterCollection.Instance.OpenBox (dialogContext.CharacterId);
			this.luckCharacter = CharacterCollection.Instance.GetCollectedCharacter (dialogContext.CharacterId);
			characterSpec.UpdateCharacter (luckCharacter);
		}
	}
}
