/*
 * Drives a chest button's two looks. When available, it shows the open text and open sprite and
 * starts an endless pulse of scale and light alpha. Otherwise it shows the progress content and
 * normal sprite, and resets the scale and light. Subclasses call SetAvailable whenever their state
 * changes, and the sequence field also marks whether the pulse is running.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChestButton : MonoBehaviour
{
    [SerializeField]
    private Image buttonImage;
    [SerializeField]
    private Sprite normalSprite;
    [SerializeField]
    private Sprite openSprite;
    [SerializeField]
    private TextMeshProUGUI openText;
    [SerializeField]
    private GameObject progressContent;
    [SerializeField]
    private Image lightImage;

    Sequence sequence;
    
    protected void SetAvailable(bool isAvailable)
    {
        openText.gameObject.SetActive(isAvailable);
        progressContent.SetActive(!isAvailable);

        buttonImage.sprite = isAvailable ? openSprite : normalSprite;
        if(isAvailable)
        {
            StartAnimation();
        }
        else
        {
            StopAnimation();
        }
    }

    protected void StartAnimation()
    {
        // Returning early while a sequence exists means repeated SetAvailable(true) calls keep the
        // running loop instead of stacking a second one.
        if(sequence != null)
        {
            return;
        }

        transform.localScale = Vector3.one * 0.9f;
        lightImage.SetAlpha(0.5f);

        // One cycle lasts 1.5 s. Over 0.75 s the scale goes from 0.9 to 1.05 while the light fades
        // from 0.5 to 1, then both return. SetLoops(-1) repeats this until Kill.
        sequence = DOTween.Sequence().
            Append(transform.DOScale(Vector3.one * 1.05f, 0.75f)).
            Join(lightImage.DOFade(1f, 0.75f)).
            Append(transform.DOScale(Vector3.one * 0.9f, 0.75f)).
            Join(lightImage.DOFade(0.5f, 0.75f)).
            SetLoops(-1);
    }

    protected void StopAnimation()
    {
        if(sequence != null)
        {
            sequence.Kill();
            // Clearing the reference lets the next StartAnimation build a fresh sequence.
            sequence = null;
        }

        transform.localScale = Vector3.one;
        lightImage.SetAlpha(0f);
    }
}
