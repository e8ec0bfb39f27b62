/*
 * Shows one gift entry and claims it when the check button is clicked. SetItem fills in the avatar
 * and the text by gift type: type 1 shows the sender's name, and ticket types show a "You got N
 * ... ticket" line. OnCheckClick disables the button. Type 1 is then claimed through a server
 * request whose reply goes to OnCheckComplete or OnCheckError. Ticket types are credited through
 * TicketManager and removed from the gift list kept in PlayerPrefs. Each successful claim raises
 * GiftChecked and re-enables the button.
 */
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GiftCell : MonoBehaviour
{
    [SerializeField] private WebRawImage avatarImage;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TextMeshProUGUI giftsNameText;
    [SerializeField] private Texture2D defaultAvatar;
    [SerializeField] private Button checkBtn;

    /// <summary>
    /// Gift last passed to SetItem; OnCheckClick and its callbacks read it, so SetItem has to run
    /// before a click.
    /// </summary>
    private GiftItem giftItem;

    public void SetItem(GiftItem giftItem,int place)
    {
        this.giftItem = giftItem;
        //设置默认头像
        if (string.IsNullOrEmpty(giftItem.UserPic))
        {
            avatarImage.texture = defaultAvatar;
        }
        else
        {
            avatarImage.SetWebSprite(giftItem.UserPic);
        }
        
        switch (giftItem.GiftType)
        {
            // Type 1 is the only case that shows a user name, and the ticket cases clear it; any
            // other type leaves both texts unchanged.
            case 1:
                nameText.text = giftItem.UserName;
                giftsNameText.text = "";
                break;
            case (int)GiftType.LevelTicket:
                giftsNameText.text = $"You got {giftItem.GiftCount} level ticket";
                nameText.text = "";
                break;
            case (int)GiftType.SkillTicket:
                giftsNameText.text = $"You got {giftItem.GiftCount} skill ticket";
                nameText.text = "";
                break;
            case (int)GiftType.ScoreTicket:
                giftsNameText.text = $"You got {giftItem.GiftCount} score ticket";
                nameText.text = "";
                break;
            case (int)GiftType.CoinTicket:
                giftsNameText.text = $"You got {giftItem.GiftCount} coin ticket";
                nameText.text = "";
                break;
            case (int)GiftType.TimeTicket:
                giftsNameText.text = $"You got {giftItem.GiftCount} time ticket";
                nameText.text = "";
                break;
            case (int)GiftType.BubbleTicket:
                giftsNameText.text = $"You got {giftItem.GiftCount} bubble ticket";
                nameText.text = "";
                break;
            case (int)GiftType.ReduceTicket:
                giftsNameText.text = $"You got {giftItem.GiftCount} reduce ticket";
                nameText.text = "";
                break;
            case (int)GiftType.NormalChestTicket:
                giftsNameText.text = $"You got {giftItem.GiftCount} normal chest ticket";
                nameText.text = "";
                break;
            case (int)GiftType.PremiumChestTicket:
                giftsNameText.text = $"You got {giftItem.GiftCount} premium chest ticket";
                nameText.text = "";
                break;
            default:
                break;
        }
    }

    public void OnCheckClick()
    {
        // Stays disabled while the claim runs; the success and error paths re-enable it, but a
        // gift type that matches no case leaves it disabled.
        checkBtn.interactable = false;
        switch (giftItem.GiftType)
        {
            case 1:
                // The check request takes a list of ids; here the list holds just this gift's id.
                var giftIdList = new System.Collections.Generic.List<string>() { giftItem.GiftId };
                new ApiGiftCheck(gameObject)
                {
                    OnSuccess = OnCheckComplete,
                    OnError = OnCheckError,
                }.Request(giftIdList);
                break;
            case (int)GiftType.LevelTicket:
                TicketManager.Instance.GetCharacterLevelTicket(giftItem.GiftCount);
                // Ticket gifts are credited locally first, then removed from the stored list.
                CheckLocalGiftSuccess();
                break;
            case (int)GiftType.SkillTicket:
                TicketManager.Instance.GetCharacterSkillTicket(giftItem.GiftCount);
                CheckLocalGiftSuccess();
                break;
            case (int)GiftType.ScoreTicket:
                TicketManager.Instance.GetScoreTicket(giftItem.GiftCount);
                CheckLocalGiftSuccess();
                break;
            case (int)GiftType.CoinTicket:
                TicketManager.Instance.GetCoinTicket(giftItem.GiftCount);
                CheckLocalGiftSuccess();
                break;
            case (int)GiftType.TimeTicket:
                TicketManager.Instance.GetTimeTicket(giftItem.GiftCount);
                CheckLocalGiftSuccess();
                break;
            case (int)GiftType.BubbleTicket:
                TicketManager.Instance.GetBubbleTicket(giftItem.GiftCount);
                CheckLocalGiftSuccess();
                break;
            case (int)GiftType.ReduceTicket:
                TicketManager.Instance.GetReduceTicket(giftItem.GiftCount);
                CheckLocalGiftSuccess();
                break;
            case (int)GiftType.NormalChestTicket:
                TicketManager.Instance.GetNormalChestTicket(giftItem.GiftCount);
                CheckLocalGiftSuccess();
                break;
            case (int)GiftType.PremiumChestTicket:
                TicketManager.Instance.GetPremiumChestTicket(giftItem.GiftCount);
                CheckLocalGiftSuccess();
                break;
            default:
                break;
        }
        
        // Runs on every click, before any server reply, whatever the gift type.
        UserBehavior.Instance.MailBoxCheck();
    }
    
    private void OnCheckComplete(string data)
    {
        // An empty reply or a JSON code other than 0 counts as failure, e.g. a reply with code 1
        // goes to OnCheckError.
        if (string.IsNullOrEmpty(data) || JSON.Parse(data)["code"].AsInt != 0)
        {
            OnCheckError("Error");
            return;
        }
        
        checkBtn.interactable = true;
        GameEvents.GiftChecked.Invoke(giftItem);

        switch (giftItem.GiftType)
        {
            case 1:
                // Only type 1 adds energy, by the gift count, after the server confirms.
                AccountRecord.Instance.AddEnergy(giftItem.GiftCount);
                break;
        }
        ErrorMsgDialog.ShowMsg($"Received!");
    }

    private void OnCheckError(string msg)
    {
        checkBtn.interactable = true;
        ErrorMsgDialog.ShowMsg($"Error! Please try again.");
    }

    //检查本地数据
    private void CheckLocalGiftSuccess()
    {
        // Rebuilds GiftItem objects from the stored JSON array; only the id, type and count come
        // from storage.
        var localGiftStr = PlayerPrefs.GetString("local_gifts");
        var localGiftJArr = JSONNode.Parse(localGiftStr).AsArray;
        var giftList = new System.Collections.Generic.List<GiftItem>();
        for (int i = 0; i < localGiftJArr.Count; i++)
        {
            giftList.Add(new GiftItem()
            {
                UserId = null,
                UserName = null,
                UserPic = null,
                GiftId = localGiftJArr[i]["gift_id"],
                GiftType = localGiftJArr[i]["gift_type"],
                GiftCount = localGiftJArr[i]["gift_count"],
                Timestamp = 1
            });
        }
        
        foreach (var gift in giftList)
        {
            // Removes only the first entry with a matching id; breaking right after Remove stops
            // the foreach from continuing over a changed list.
            if (gift.GiftId == giftItem.GiftId)
            {
                GameEvents.GiftChecked.Invoke(gift);
                giftList.Remove(gift);
                break;
            }
        }

        //更新数据
        JSONObject jsonObject = new JSONObject();
        JSONArray giftJArr = new JSONArray();
        jsonObject.Add("local_gifts",giftJArr);
        foreach (var gift in giftList)
        {
            giftJArr.Add(GiftItem.ConvertToJson(gift));
        }
        
        // Writes back the array itself rather than a wrapping object, so the next read parses it
        // directly as an array.
        PlayerPrefs.SetString("local_gifts", giftJArr.ToString());
        ErrorMsgDialog.ShowMsg($"Received!");
        checkBtn.interactable = true;
    }
}
