/*
 * Rating dialog with five star buttons. The first star click expands the panel once. Every click
 * shows the five-star panel or the under-five panel, then repaints and pulses the stars up to the
 * chosen count. Submit opens the contact page and closes the dialog, and RateUsFiveStar opens the
 * store rating page and closes it. Listeners added in Show are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RateUsDialog : Dialog
{
    public RectTransform rectContent;
    public RectTransform rectBg;
    public RectTransform rectPanelBg;
    public RectTransform rectTop;
    public RectTransform rectStars;
    public RectTransform rectButtons;
    public GameObject fivePanel;
    public GameObject fourPanel;
    public Button submit;
    public Button back;
    public Button close;
    public Text  rateText;
    public Button[] stars;
    public Sprite[] sprites;
    /// <summary>
    /// number is the star count just clicked and lastNumber the previous one; PlayedAnim compares
    /// them to decide whether higher stars must be cleared.
    /// </summary>
    int number = 0;
    int lastNumber = 0;
    /// <summary>
    /// Set after the expand animation runs, so later star clicks don't grow the panel again.
    /// </summary>
    bool anim = false;
    // Use this for initialization
    public override void Show()
    {
        base.Show();
        stars[0].onClick.AddListener(OnStarClick1);
        stars[1].onClick.AddListener(OnStarClick2);
        stars[2].onClick.AddListener(OnStarClick3);
        stars[3].onClick.AddListener(OnStarClick4);
        stars[4].onClick.AddListener(OnStarClick5);
        submit.onClick.AddListener(OnSubmitClick);
        back.onClick.AddListener(OnBackClick);
  
        rateText.text = "Rate 5 Stars in Google Play?";
       
    }

    void OnDestroy()
    {
        stars[0].onClick.RemoveListener(OnStarClick1);
        stars[1].onClick.RemoveListener(OnStarClick2);
        stars[2].onClick.RemoveListener(OnStarClick3);
        stars[3].onClick.RemoveListener(OnStarClick4);
        stars[4].onClick.RemoveListener(OnStarClick5);
        submit.onClick.RemoveListener(OnSubmitClick);
        back.onClick.RemoveListener(OnBackClick);
    }


    /// <summary>
    /// Each star handler sets number and runs PlayedAnim while lastNumber still holds the previous
    /// choice, then records the new one.
    /// </summary>
    void OnStarClick1()
    {
        number = 1;
        PlayedAnim();
        lastNumber = 1;
    }
    void OnStarClick2()
    {
        number = 2;
        PlayedAnim();
        lastNumber = 2;

    }
    void OnStarClick3()
    {
        number = 3;
        PlayedAnim();
        lastNumber = 3;
    }
    void OnStarClick4()
    {
        number = 4;
        PlayedAnim();
        lastNumber = 4;

    }
    void OnStarClick5()
    {
        number = 5;
        PlayedAnim();
        lastNumber = 5;

    }

    void PlayedAnim()
    {

        if (!anim)
        {
            var seq = DOTween.Sequence();

            // The three backgrounds each grow 315 units taller, one after another, at 0.2 s each.
            // The joined moves run alongside the last resize: top and stars rise 157.5 (half the
            // growth), and the buttons rise a further 160.
            seq.Append(rectContent.DOSizeDelta(new Vector2(rectContent.sizeDelta.x, rectContent.sizeDelta.y + 315), 0.2f));
            seq.Append(rectPanelBg.DOSizeDelta(new Vector2(rectPanelBg.sizeDelta.x, rectPanelBg.sizeDelta.y + 315), 0.2f));
            seq.Append(rectBg.DOSizeDelta(new Vector2(rectBg.sizeDelta.x, rectBg.sizeDelta.y + 315), 0.2f));

            seq.Join(rectTop.DOAnchorPosY(rectTop.anchoredPosition.y + 157.5f, 0.2f));
            seq.Join(rectStars.DOAnchorPosY(rectStars.anchoredPosition.y + 157.5f, 0.2f));
            seq.Join(rectButtons.DOAnchorPosY(rectButtons.anchoredPosition.y + 157.5f + 160, 0.2f));

            anim = true;
        }

        fivePanel.SetActive(number == 5);
        fourPanel.SetActive(number < 5);

        // Example: going from 4 stars to 2, both loop passes reset the third to fifth stars to
        // sprites[0], while the first two keep their sprite. Going from 2 to 4 sets the first four
        // to sprites[1]. Each star up to number is reset to scale 1, then pulses to 1.5 and back
        // over 0.6 s.
        for (int i = 0; i < number; i++)
        {
            Image imageComponent = stars[i].GetComponent<Image>();
            if (number < lastNumber)
            {
                for (int j = number; j < 5; j++)
                {
                    stars[j].GetComponent<Image>().sprite = sprites[0];
                }
            }
            else
            {
                imageComponent.sprite = sprites[1];
            }
            imageComponent.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            var seq = DOTween.Sequence();
            seq.Append(imageComponent.GetComponent<RectTransform>().DOScale(1.5f, 0.3f));
            seq.Append(imageComponent.GetComponent<RectTransform>().DOScale(1f, 0.3f));
        }
    }

    void OnSubmitClick()
    {
        RateUsUnderFourStar();
        Close();
    }

    //打开在线反馈
    public void RateUsUnderFourStar()
    {
        PlatformUtils.ContactUs();
    }

    public void RateUsFiveStar()
    {
        PlatformUtils.RateUs();

        Close();
    }

    public void OnBackClick()
    {
        Close();
    }

    public void OnCloseClick()
    {
        Close();
    }
}
