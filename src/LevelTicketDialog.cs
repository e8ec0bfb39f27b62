/*
 * Shows a character's level or skill progress and lets the player spend one matching ticket from
 * TicketManager to raise it. The context's Type picks the mode: 0 is level and 1 is skill. Show
 * calls Init, which fills the header, loads the progress for that mode and then turns on one of
 * three bottom panels: max, has-ticket or no-ticket. Using a ticket changes the character,
 * refreshes the progress and calls Init again, so the panel is chosen again from the new counts.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelTicketDialog : Dialog<LevelTicketDialogContext>
{
    [SerializeField]
    private Image tsumImg;
    [SerializeField]
    private MButton okBtn;
    [SerializeField]
    private MButton closeBtn;

    [SerializeField]
    private RectTransform levelPro;
    [SerializeField]
    private TextMeshProUGUI TitleText;
    [SerializeField]
    private TextMeshProUGUI noTicketMsgText1;
    [SerializeField]
    private TextMeshProUGUI noTicketMsgText2;
    [SerializeField]
    private TextMeshProUGUI proTxt;
    [SerializeField]
    private TextMeshProUGUI nameText;
    [SerializeField]
    private TextMeshProUGUI levelCount;

    [SerializeField]
    private GameObject noTicketBottom;
    [SerializeField]
    private GameObject hasTicketBottom;
    [SerializeField]
    private GameObject maxBottom;
    [SerializeField]
    private TextMeshProUGUI hasTicketText1;
    [SerializeField]
    private TextMeshProUGUI hasTicketText2;
    [SerializeField]
    private TextMeshProUGUI ticketCount;

    [SerializeField]
    private MButton useTicketBtn;
    [SerializeField]
    private MButton closeBtn1;
    
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Sprite[] iconSprite;

    [SerializeField]
    private TextMeshProUGUI maxText1;
    [SerializeField]
    private TextMeshProUGUI maxText2;

    /// <summary>
    /// Each text array holds the level entry at index 0 and the skill entry at index 1, so Type
    /// must be 0 or 1 to index them.
    /// </summary>
    private string[] titleArray = new string[]
        {"Level Tickets", "Skill Tickets"};

    private string[] noTicketMsgArray1 = new string[]
        {"No Level Tickets left", "No Skill Tickets left"};

    private string[] noTicketMsgArray2 = new string[]
        {"Use to level up\nGet from events or as Gifts!", "Use to increase Skill Level\nYou can get them from events or as Gifts!"};

    private string[] hasTicketArray1 = new string[]
        {"Use level Tickets raise up level", "Use skill Tickets raise up skill"};

    private string[] hasTicketArray2 = new string[]
        {"Are you sure use a level Ticket", "Are you sure use a skill Ticket"};

    private string[] maxArray = new string[]
        {"Level is max", "Skill is max"};
    
    
    /// <summary>
    /// type 0 opens the level view and 1 the skill view; the values travel to the dialog in a
    /// LevelTicketDialogContext.
    /// </summary>
    public static void ShowDialog(Character character, int type, bool isMaxLevel)
    {
        DialogUtil.ShowDialogWithContext<LevelTicketDialogContext>("LevelTicketDialog", 
            new LevelTicketDialogContext
            {
                Character = character, Type = type, IsMaxLevel = isMaxLevel
            });
    }

    public override void Show()
    {
        base.Show();
        Init();
    }

    private void Init()
    {
        tsumImg.sprite = dialogContext.Character.TsumAssetData.sprite;
        TitleText.text = titleArray[dialogContext.Type];
        nameText.text = dialogContext.Character.Name;

        RegisterClickEvent();
        if (dialogContext.Type == 0)
        {
            LoadLevelData();
        }
        else
        {
            LoadSkillData();
        }
        // The checks run in this order, so a character at the cap gets the max panel even when
        // tickets remain, and only the ticket kind for the current Type counts; for example, Type
        // 1 with the skill not at max, 0 skill tickets and 5 level tickets falls through to the
        // no-ticket panel.
        if (dialogContext.Type == 0 && dialogContext.Character.IsCharacterLevelCap)
        {
            InitMaxBottom();
        }
        else if (dialogContext.Type == 1 && dialogContext.Character.IsMaxSkillLevel)
        {
            InitMaxBottom();
        }
        else if (TicketManager.Instance.CharacterLevelTicket > 0 && dialogContext.Type == 0)
        {
            InitHasTicketBottom();
        }else if (TicketManager.Instance.CharacterSkillTicket > 0 && dialogContext.Type == 1)
        {
            InitHasTicketBottom();
        }
        else
        {
            InitNoTicketBottom();
        }
    }

    private void InitNoTicketBottom()
    {
        maxBottom.gameObject.SetActive(false);
        noTicketBottom.gameObject.SetActive(true);
        hasTicketBottom.gameObject.SetActive(false);
        okBtn.gameObject.SetActive(true);
        noTicketMsgText1.text = noTicketMsgArray1[dialogContext.Type];
        noTicketMsgText2.text = noTicketMsgArray2[dialogContext.Type];
    }

    private void RegisterClickEvent()
    {
        // Init runs again after each ticket use, so removing before adding keeps a single listener
        // on each button.
        okBtn.onClick.RemoveListener(OnOKClick);
        okBtn.onClick.AddListener(OnOKClick);
        closeBtn.onClick.RemoveListener(OnCloseClick);
        closeBtn.onClick.AddListener(OnCloseClick);
    }

    private void OnOKClick()
    {
        // Close runs only after the click animation finishes, as the callback to
        // PlayClickAnimation.
        okBtn.PlayClickAnimation(() =>
        {
            Close();
        });
    }

    private void OnCloseClick()
    {
        closeBtn.PlayClickAnimation(() =>
        {
            Close();
        });
    }

    private void LoadLevelData()
    {
        // Shows the level over CurrentStageLevel, such as 12/20.
        levelCount.text = $"{dialogContext.Character.Level}/{dialogContext.Character.CurrentStageLevel}";
        proTxt.text = $"{dialogContext.Character.LevelProgress}%";
        // The bar slides right by the filled share of its own width: a 400-wide bar at 25% moves
        // to x = 100.
        var offsetX = levelPro.sizeDelta.x * (dialogContext.Character.LevelProgress / 100f);
        levelPro.anchoredPosition = new Vector2(offsetX, levelPro.anchoredPosition.y);
        CheckLevelIsFull(dialogContext.Character);
    }

    private void LoadSkillData()
    {
        levelCount.text = $"{dialogContext.Character.SkillLevel}/{dialogContext.Character.MaxSkillLevel}";
        proTxt.text = $"{dialogContext.Character.SkillProgress}%";
        var offsetX = levelPro.sizeDelta.x * (dialogContext.Character.SkillProgress / 100f);
        levelPro.anchoredPosition = new Vector2(offsetX, levelPro.anchoredPosition.y);
        CheckSkillIsFull(dialogContext.Character);
    }

    private void CheckSkillIsFull(Character character)
    {
        if (character.IsMaxSkillLevel)
        {
            // At max skill the percent text reads Max, and the bar keeps its computed position.
            proTxt.text = "Max";
        }
    }

    private void CheckLevelIsFull(Character character)
    {
        // When the collected count equals the requirement exactly, the view shows the next level
        // at 0% with the bar back at x = 0; level 5 with all tsums collected shows 6 over the
        // stage level.
        if (character.CollectedTsumCount == character.TsumsRequiredCurrentLevel)
        {
            levelCount.text = $"{character.Level+1}/{character.CurrentStageLevel}";
            proTxt.text = $"{0}%";
            levelPro.anchoredPosition = new Vector2(0, levelPro.anchoredPosition.y);
        }
    }

    private void InitHasTicketBottom()
    {
        hasTicketBottom.gameObject.SetActive(true);
        maxBottom.gameObject.SetActive(false);
        noTicketBottom.gameObject.SetActive(false);
        // The has-ticket panel has its own buttons, so the OK button is hidden here and shown by
        // the other two panels.
        okBtn.gameObject.SetActive(false);
        hasTicketText1.text = hasTicketArray1[dialogContext.Type];
        hasTicketText2.text = hasTicketArray2[dialogContext.Type];
        icon.sprite = iconSprite[dialogContext.Type];
        // Only the listener for the current Type is attached, each case removing first so that
        // repeated Init calls leave one listener.
        switch (dialogContext.Type)
        {
            case 0:
                useTicketBtn.onClick.RemoveListener(UseLevelTicket);
                useTicketBtn.onClick.AddListener(UseLevelTicket);
                ticketCount.text = TicketManager.Instance.CharacterLevelTicket.ToString();
                break;
            case 1:
                useTicketBtn.onClick.RemoveListener(UseSkillTicket);
                useTicketBtn.onClick.AddListener(UseSkillTicket);
                ticketCount.text = TicketManager.Instance.CharacterSkillTicket.ToString();
                break;
        }
        closeBtn1.onClick.RemoveListener(OnCloseBtn1);
        closeBtn1.onClick.AddListener(OnCloseBtn1);
    }

    private void OnCloseBtn1()
    {
        closeBtn1.PlayClickAnimation(() =>
        {
            Close();
        });
    }

    private void UseLevelTicket()
    {
        useTicketBtn.PlayClickAnimation(() =>
        {
            // Spends one level ticket, gives the character 3000 tsums and writes storage before
            // refreshing the view and raising UpGradeLevel and UpGradeLevelTsumCell.
            TicketManager.Instance.UseCharacterLevelTicket(1);
            dialogContext.Character.CollectTsum(3000);
            KVStorage.Flush();
            LoadLevelData();
            GameEvents.UpGradeLevel?.Invoke(dialogContext.Character,true);
            GameEvents.UpGradeLevelTsumCell?.Invoke();
            
            ticketCount.text = TicketManager.Instance.CharacterLevelTicket.ToString();
            // Init picks the bottom panel again: after the last ticket, or once the level cap is
            // reached, the has-ticket panel gives way to the no-ticket or max panel.
            Init();
        });
    }

    private void UseSkillTicket()
    {
        useTicketBtn.PlayClickAnimation(() =>
        {
            // Spends one skill ticket, raises the skill through the character's UpGradeSkillLevel,
            // then refreshes the view and raises UpGradeSkillLevel.
            TicketManager.Instance.UseCharacterSkillTicket(1);
            dialogContext.Character.UpGradeSkillLevel();
            LoadSkillData();
            GameEvents.UpGradeSkillLevel?.Invoke(dialogContext.Character);
            ticketCount.text = TicketManager.Instance.CharacterSkillTicket.ToString();
            Init();
        });
    }

    private void InitMaxBottom()
    {
        maxBottom.gameObject.SetActive(true);
        noTicketBottom.gameObject.SetActive(false);
        hasTicketBottom.gameObject.SetActive(false);
        okBtn.gameObject.SetActive(true);
        maxText1.text = maxArray[dialogContext.Type];
        // Only the level mode shows the second line about lifting the cap; the skill mode hides
        // it.
        if (dialogContext.Type == 0)
        {
            maxText2.gameObject.SetActive(true);
            maxText2.text = "Unlock the level limit\n to use level ticket";
        }
        else
        {
            maxText2.gameObject.SetActive(false);
        }
    }
}
