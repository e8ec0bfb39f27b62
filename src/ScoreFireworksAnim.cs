/*
 * Shows a floating score label that pops up above a point, then flies along a diamond-shaped path
 * to a target and destroys itself. Show instantiates the ScoreFireworks prefab under a canvas and
 * calls PlayAnim. PlayAnim picks the font and badge sprite for the score tier, sets the label, and
 * runs a DOTween sequence whose completion destroys the object and calls the optional callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class ScoreFireworksAnim : MonoBehaviour {
	#region Inspector Variables






	[SerializeField]
	private Canvas canvas;





	[SerializeField]
	private CanvasGroup canvasGroup;





	[SerializeField]
	private Text textMesh;





	[SerializeField]
	private Text textBg;





	[SerializeField]
	private GameObject text;





	[SerializeField]
	private Image image;





	[SerializeField]
	private Sprite[] textSprites;





	[SerializeField]
	private Font[] fonts;


    #endregion 


    #region  Show

    private const string FORMAT_SCORE = "{0}";


    public static void Show(Canvas canvas, Vector3 from, Vector3 to, int scoreCount, string scoreStr, Action onComplete = null, float? duration = null)
    {
        // Raised half a unit here; PlayAnim adds another half unit, so the label's first move
        // target is a full unit above the original point.
        var copyFrom = new Vector3(from.x, from.y + 0.5f, from.z);
        GameObject particle = Instantiate(Resources.Load<GameObject>("Prefabs/Effects/ScoreFireworks"), canvas.transform);
        particle.transform.position = copyFrom;
		// The Vector3 values are passed to Vector2 parameters, which drops z.
		particle.GetComponent<ScoreFireworksAnim>().PlayAnim(copyFrom, to, scoreCount, scoreStr, onComplete, duration);
    }

    #endregion

    public void PlayAnim(Vector2 from, Vector2 to, int scoreCount, string scoreStr, Action onComplete, float? duration = null)
    {
		//確保最上層
		canvas.overrideSorting = true;
		canvas.sortingLayerName = "Particle";
		canvas.sortingOrder = 1;

		// Sets the font, sprite and badge visibility for the score tier; the label text is set
		// from scoreStr just below.
		GetPraiseStr(scoreCount, scoreStr);

		string scoreText = string.Format(FORMAT_SCORE, scoreStr);

        canvasGroup.alpha = 0;
		textMesh.text = scoreText;
		textBg.text = scoreText;

		//置中
		this.text.GetComponent<RectTransform>().anchoredPosition = new Vector2(-22 * textBg.text.Length, 0);
		// Forces layout now, so the text's sizeDelta read next reflects the new string.
		Canvas.ForceUpdateCanvases();

		var posFrom = new Vector2(from.x, from.y + 0.5f);
		// Example: a text 300 wide gives 300 / 6 / 100 = 0.5 world units of rightward shift at the
		// target.
		float xOffset = textBg.GetComponent<RectTransform>().sizeDelta.x / 6f / 100f;
		var posTo = new Vector2(to.x + xOffset, to.y);
		// Random.Range with int bounds excludes 2, so this is a coin flip between LeftUpSmall and
		// RightUpSmall.
		var particleMoveType = UnityEngine.Random.Range(0, 2) == 1 ? ParticleMoveType.LeftUpSmall : ParticleMoveType.RightUpSmall;
		var fromToPath = GetMovePath.GetDiamondMovePath(posFrom, posTo, particleMoveType).ToArray();

        var sequence = DOTween.Sequence();
		sequence.AppendInterval(0.1f);
		sequence.AppendCallback(() => { canvasGroup.alpha = 1; });
		//把分數顯示之後移動到位置

		sequence.Append(transform.DOMove(posFrom, 0.5f));
		sequence.AppendInterval(0.2f);
		sequence.Append(image.DOFade(0, 0.2f));
		// The path and the scale both default to 1 second when no duration is given, and Join runs
		// them together.
		sequence.Append(transform.DOPath(fromToPath, duration.HasValue ? duration.Value : 1, PathType.Linear, PathMode.Full3D, 10).SetEase(Ease.OutCubic));
		sequence.Join(this.text.transform.DOScale(0.6f, duration.HasValue ? duration.Value : 1));
		sequence.OnComplete(
			() =>
			{
				// Unity's object check is false for an object already destroyed, for example along
				// with its scene, so Destroy is skipped then; the callback runs either way.
				if (gameObject)
					Destroy(gameObject);
                if(onComplete != null)
                    onComplete();				
			});
    }




	private string GetPraiseStr(int scoreCount, string scoreStr)
	{
		string str = "";
		// Tiers: up to 4 shows plain text with the badge hidden; 5–7, 8–10 and 11 or more use
		// sprites 0, 1 and 2 with fonts 1, 2 and 3.
		if (scoreCount <= 4)
		{
			str = string.Format(FORMAT_SCORE, scoreStr);
			//array0
			textMesh.font = fonts[0];
			image.SetAlpha(0);
		}
		else if (scoreCount <= 7)
		{
			str = string.Format(FORMAT_SCORE, "Good", scoreStr);
			//array1
			image.sprite = textSprites[0];
			textMesh.font = fonts[1];
			image.SetAlpha(1);
		}
		else if (scoreCount <= 10)
		{
			str = string.Format(FORMAT_SCORE, "Very Good", scoreStr);
			//array2
			image.sprite = textSprites[1];
			textMesh.font = fonts[2];
			image.SetAlpha(1);
		}
		else if (scoreCount <= 14)
		{
			str = string.Format(FORMAT_SCORE, "Great", scoreStr);
			//array3
			image.sprite = textSprites[2];
			textMesh.font = fonts[3];
			image.SetAlpha(1);
		}
		else if (scoreCount <= 19)
		{
			str = string.Format(FORMAT_SCORE, "Excellent", scoreStr);
			//array3
			image.sprite = textSprites[2];
			textMesh.font = fonts[3];
			image.SetAlpha(1);
		}
		else if (scoreCount <= 29)
		{
			str = string.Format(FORMAT_SCORE, "Wonderful", scoreStr);
			//array3
			image.sprite = textSprites[2];
			textMesh.font = fonts[3];
			image.SetAlpha(1);
		}
		else
		{
			str = string.Format(FORMAT_SCORE, "Fantastic", scoreStr);
			//array3
			image.sprite = textSprites[2];
			textMesh.font = fonts[3];
			image.SetAlpha(1);
		}
		// Resizes the badge to its sprite's pixel size, also when the badge is hidden.
		image.SetNativeSize();
		return str;
	}
}
