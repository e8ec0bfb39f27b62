/*
 * Shows a tutorial overlay with an optional picture, title and message, plus an animated pointing
 * hand for some steps. ShowWithContext picks its behaviour by step and stores the step in
 * shownStep. Delayed callbacks check shownStep, so a stale animation does not start after the step
 * changes. HidePanel only makes the panel transparent, while Hide deactivates it. HideHand
 * destroys the one tracked hand.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuidePanel : MonoBehaviour
{
    [SerializeField] private Image guideImg;
    [SerializeField] private CanvasGroup group;
    [SerializeField] private TextMeshProUGUI msgText1;
    [SerializeField] private TextMeshProUGUI msgText;
    [SerializeField] private GuideHandSwipe guideHandPrefab;
    [SerializeField] private Transform container;
    [SerializeField] private Button skillBtn;

    private GuideHandSwipe guideHand;
    private int shownStep;

    private void Awake()
    {
        skillBtn.onClick.AddListener(HidePanel);
        // Removed again in OnDestroy so the global event does not call into a destroyed panel.
        GameEvents.SkillBeginEvent.AddListener(HidePanel);
    }

    private void OnDestroy()
    {
        GameEvents.SkillBeginEvent.RemoveListener(HidePanel);
    }

    void HidePanel()
    {
        group.alpha = 0f;
        HideHand();
    }

    public void ShowWithContext(int step, Sprite guideSprite, string text, string title = null, bool isSkillActive = false)
    {
        // Clears any hand from an earlier step first, since guideHand tracks only one instance.
        HideHand();
        if (title != null)
        {
            msgText1.text = title;
        }
        else
        {
            msgText1.text = "";
        }
        gameObject.SetActive(true);


        if (guideSprite != null)
        {
            guideImg.gameObject.SetActive(true);
            guideImg.sprite = guideSprite;
            guideImg.SetNativeSize();
        }
        else
        {
            guideImg.gameObject.SetActive(false);
        }


        msgText.text = text;
        shownStep = step;

        // After one second, builds a hand that slides from x -1.5 to 1.5 over one second, fades
        // out in 0.2 seconds and pauses 2 seconds, looping without end. The shownStep check skips
        // this if another step was shown during the delay.
        if (step == 0)
        {
            Timer.Schedule(1f, () =>
            {
                if (shownStep != 0)
                {
                    return;
                }
                HideHand();
                guideHand = Instantiate(guideHandPrefab, container);
                guideHand.transform.position = new Vector3(-1.5f, -5, 10);

                Sequence mySequence = DOTween.Sequence();

                mySequence.Append(guideHand.transform.DOMove(new Vector3(1.5f, -5, 10), 1f));
                mySequence.Append(guideHand.GetComponent<SpriteRenderer>().DOFade(0, .2f)); // fade the hand to nothing
                mySequence.AppendInterval(2f);
                mySequence.SetLoops(-1);
            }, this
            );
        }
        else if (step == 1)
        {
            // Same loop as step 0, over a wider path from x -4 to 4.
            Timer.Schedule(1f, () =>
            {
                if (shownStep != 1)
                {
                    return;
                }
                HideHand();
                guideHand = Instantiate(guideHandPrefab, container);
                guideHand.transform.position = new Vector3(-4, -5, 10);

                Sequence mySequence = DOTween.Sequence();

                mySequence.Append(guideHand.transform.DOMove(new Vector3(4, -5, 10), 1f));
                mySequence.Append(guideHand.GetComponent<SpriteRenderer>().DOFade(0, .2f)); // fade the hand to nothing
                mySequence.AppendInterval(2f);
                mySequence.SetLoops(-1);
            }, this
            );
        }
        else if (step == 3)
        {
            // With the skill active, the hand points at the skill button, the panel's Image is set
            // to 0.6 alpha, and the group accepts input. Otherwise the picture moves up 30 units,
            // a shift that adds up on each such call. Other steps show no hand.
            if (isSkillActive)
            {
                guideHand = Instantiate(guideHandPrefab, container);
                guideHand.ShowAtPos(skillBtn.transform);
                transform.GetComponent<Image>().SetAlpha(.6f);

                group.blocksRaycasts = true;
                group.interactable = true;
                skillBtn.gameObject.SetActive(true);
            }
            else
            {
                guideImg.rectTransform.anchoredPosition = new Vector2(guideImg.rectTransform.anchoredPosition.x, guideImg.rectTransform.anchoredPosition.y + 30f);
            }
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Raises the guide skill event and removes the hand, but leaves the panel itself visible.
    /// </summary>
    public void StartSkill()
    {
        GameEvents.GuideStartTsumSkill.Invoke();
        HideHand();
    }
    public void ShowHandAtPos(Transform pos)
    {
        guideHand = Instantiate(guideHandPrefab, container);
        guideHand.ShowAtPos(pos);
    }

    public void HideHand()
    {
        if (guideHand != null)
        {
            DestroyImmediate(guideHand.gameObject);
            guideHand = null;
        }
    }
}
