/*
 * Keeps the player's counts of nine ticket kinds in one lazily created object, loading each count
 * from PlayerPrefs when that object is built and writing all nine back after every change. Each
 * kind has public Get and Use methods that pass a positive or negated count to one private Change
 * method, which updates the property, raises that kind's static UnityEvent, then saves. A static
 * constructor subscribes to GameEvents.ReceiveTicket so every gift raised there is appended as
 * JSON to the "local_gifts" PlayerPrefs string. The SendXToMail methods raise such gifts and do
 * not touch the counts themselves.
 */
using UnityEngine;
using UnityEngine.Events;

public class TicketManager
{
    /// <summary>
    /// Stays null until Instance is first read; after that every read returns this same object.
    /// </summary>
    private static TicketManager instance;

    public static TicketManager Instance
    {
        get
        {
            // The first read builds the object, which runs the constructor's nine PlayerPrefs
            // loads; later reads skip this.
            if (instance == null)
            {
                instance = new TicketManager();
            }

            return instance;
        }
    }

    /// <summary>
    /// Set only through the Change methods. No bound is checked, so UseScoreTicket(5) on a balance
    /// of 3 leaves -2, and callers must check the balance first.
    /// </summary>
    public int ScoreTicket { get; private set; }
    public int CoinTicket { get; private set; }
    public int TimeTicket { get; private set; }
    public int BubbleTicket { get; private set; }
    public int ReduceTicket { get; private set; }

    public int CharacterLevelTicket { get; private set; }
    public int CharacterSkillTicket { get; private set; }
    public int NormalChestTicket { get; private set; }
    public int PremiumChestTicket { get; private set; }

    /// <summary>
    /// Static, so listeners can subscribe without reading Instance. The events carry no arguments,
    /// so a listener reads the matching property to learn the new count.
    /// </summary>
    public static readonly UnityEvent ScoreTicketChange = new UnityEvent();
    public static readonly UnityEvent CoinTicketChange = new UnityEvent();
    public static readonly UnityEvent TimeTicketChange = new UnityEvent();
    public static readonly UnityEvent BubbleTicketChange = new UnityEvent();
    public static readonly UnityEvent ReduceTicketChange = new UnityEvent();

    public static readonly UnityEvent CharacterLevelTicketChange = new UnityEvent();
    public static readonly UnityEvent CharacterSkillTicketChange = new UnityEvent();
    public static readonly UnityEvent NormalChestTicketChange = new UnityEvent();
    public static readonly UnityEvent PremiumChestTicketChange = new UnityEvent();

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install starts every count at
    /// zero. These keys must match the ones written in Save.
    /// </summary>
    private TicketManager()
    {
        ScoreTicket = PlayerPrefs.GetInt("score_tickets");
        CoinTicket = PlayerPrefs.GetInt("coin_tickets");
        TimeTicket = PlayerPrefs.GetInt("time_tickets");
        BubbleTicket = PlayerPrefs.GetInt("bubble_tickets");
        ReduceTicket = PlayerPrefs.GetInt("reduce_tickets");
        CharacterLevelTicket = PlayerPrefs.GetInt("character_level_tickets");
        CharacterSkillTicket = PlayerPrefs.GetInt("character_skill_tickets");
        NormalChestTicket = PlayerPrefs.GetInt("normal_chest_tickets");
        PremiumChestTicket = PlayerPrefs.GetInt("premium_chest_tickets");
    }

    /// <summary>
    /// Writes all nine keys on every call, whichever count changed.
    /// </summary>
    private void Save()
    {
        PlayerPrefs.SetInt("score_tickets", ScoreTicket);
        PlayerPrefs.SetInt("coin_tickets", CoinTicket);
        PlayerPrefs.SetInt("time_tickets", TimeTicket);
        PlayerPrefs.SetInt("bubble_tickets", BubbleTicket);
        PlayerPrefs.SetInt("reduce_tickets", ReduceTicket);
        PlayerPrefs.SetInt("character_level_tickets", CharacterLevelTicket);
        PlayerPrefs.SetInt("character_skill_tickets", CharacterSkillTicket);
        PlayerPrefs.SetInt("normal_chest_tickets", NormalChestTicket);
        PlayerPrefs.SetInt("premium_chest_tickets", PremiumChestTicket);
    }

    /// <summary>
    /// Adds count to the balance; the Get methods of every other kind follow the same shape.
    /// </summary>
    public void GetScoreTicket(int count)
    {
        ChangeScoreTicket(count);
    }

    /// <summary>
    /// Negates count, so a negative argument adds tickets instead of removing them.
    /// </summary>
    public void UseScoreTicket(int count)
    {
        ChangeScoreTicket(-count);
    }

    /// <summary>
    /// Listeners run before Save. For example, ScoreTicket at 4 with count -1 becomes 3, the event
    /// fires with 3 already readable, and then 3 is written.
    /// </summary>
    private void ChangeScoreTicket(int count)
    {
        ScoreTicket += count;
        ScoreTicketChange?.Invoke();
        Save();
    }
    public void GetCoinTicket(int count)
    {
        ChangeCoinTicket(count);
    }

    public void UseCoinTicket(int count)
    {
        ChangeCoinTicket(-count);
    }

    private void ChangeCoinTicket(int count)
    {
        // int addition is unchecked by default in C#, so a sum past int.MaxValue wraps to a
        // negative value.
        CoinTicket += count;
        CoinTicketChange?.Invoke();
        Save();
    }

    public void GetTimeTicket(int count)
    {
        ChangeTimeTicket(count);
    }

    public void UseTimeTicket(int count)
    {
        ChangeTimeTicket(-count);
    }

    private void ChangeTimeTicket(int count)
    {
        // A Change method is the only place its property changes, so the event and the save always
        // accompany a new value.
        TimeTicket += count;
        TimeTicketChange?.Invoke();
        Save();
    }

    public void GetBubbleTicket(int count)
    {
        ChangeBubbleTicket(count);
    }

    public void UseBubbleTicket(int count)
    {
        ChangeBubbleTicket(-count);
    }

    private void ChangeBubbleTicket(int count)
    {
        BubbleTicket += count;
        BubbleTicketChange?.Invoke();
        Save();
    }

    public void GetReduceTicket(int count)
    {
        ChangeReduceTicket(count);
    }

    public void UseReduceTicket(int count)
    {
        ChangeReduceTicket(-count);
    }

    private void ChangeReduceTicket(int count)
    {
        ReduceTicket += count;
        ReduceTicketChange?.Invoke();
        Save();
    }

    public void GetCharacterLevelTicket(int count)
    {
        ChangeCharacterLevelTicket(count);
    }

    public void UseCharacterLevelTicket(int count)
    {
        ChangeCharacterLevelTicket(-count);
    }

    private void ChangeCharacterLevelTicket(int count)
    {
        CharacterLevelTicket += count;
        CharacterLevelTicketChange?.Invoke();
        Save();
    }

    public void GetCharacterSkillTicket(int count)
    {
        ChangeCharacterSkillTicket(count);
    }

    public void UseCharacterSkillTicket(int count)
    {
        ChangeCharacterSkillTicket(-count);
    }

    private void ChangeCharacterSkillTicket(int count)
    {
        CharacterSkillTicket += count;
        CharacterSkillTicketChange?.Invoke();
        Save();
    }

    public void GetNormalChestTicket(int count)
    {
        ChangeNormalChestTicket(count);
    }

    public void UseNormalChestTicket(int count)
    {
        ChangeNormalChestTicket(-count);
    }

    private void ChangeNormalChestTicket(int count)
    {
        NormalChestTicket += count;
        NormalChestTicketChange?.Invoke();
        Save();
    }

    public void GetPremiumChestTicket(int count)
    {
        ChangePremiumChestTicket(count);
    }

    public void UsePremiumChestTicket(int count)
    {
        ChangePremiumChestTicket(-count);
    }

    private void ChangePremiumChestTicket(int count)
    {
        PremiumChestTicket += count;
        PremiumChestTicketChange?.Invoke();
        Save();
    }

    #region 发送道具至邮箱

    /// <summary>
    /// Each gift sent to the mail is appended to PlayerPrefs "local_gifts", which the gift box lists
    /// and GiftCell rewrites once the gift is claimed.
    /// </summary>
    static TicketManager()
    {
        // The static constructor runs before the first Instance read creates the object. Because
        // of that, this listener is registered before any Send method can invoke the event.
        GameEvents.ReceiveTicket.AddListener(gift =>
        {
            // PlayerPrefs.GetString returns an empty string for a missing key, which the next line
            // treats as an empty list.
            var localGifts = PlayerPrefs.GetString("local_gifts");
            // An existing value is parsed as a JSON array. For example, a list holding one gift
            // becomes an array of one, and the new gift becomes its second entry.
            var giftArray = string.IsNullOrEmpty(localGifts) ? new SimpleJSON.JSONArray() : SimpleJSON.JSONNode.Parse(localGifts).AsArray;
            // GiftItem.ConvertToJson decides which fields are stored for each entry.
            giftArray.Add(GiftItem.ConvertToJson(gift));
            // The whole array is written back, replacing the previous string.
            PlayerPrefs.SetString("local_gifts", giftArray.ToString());
        });
    }

    /// <summary>
    /// 发送关卡道具至邮箱
    /// </summary>
    public void SendLevelTicketToMail(int count, int giftIdOffset)
    {
        // GiftId is the current Unix timestamp plus giftIdOffset, turned into a string. For example,
        // a timestamp of 1000 and giftIdOffset 2 give "1002". Two calls that read the same timestamp
        // with the same giftIdOffset produce the same GiftId, so callers sending several gifts at
        // once pass a different giftIdOffset for each one.
        GameEvents.ReceiveTicket.Invoke(new GiftItem
        {
            UserId = "1234",
            UserName = "System",
            UserPic = null,
            GiftId = (Utils.TimeUtil.GetCurrentUnixTimeStamp() + giftIdOffset).ToString(),
            GiftType = (int)GiftType.LevelTicket,
            GiftCount = count,
            Timestamp = 10
        });
    }

    /// <summary>
    /// 发送武将道具至邮箱
    /// </summary>
    public void SendSkillTicketToMail(int count, int giftIdOffset)
    {
        // Differs from the level-ticket sender only in GiftType. UnityEvent.Invoke runs its
        // listeners synchronously, so the gift is already in "local_gifts" when this returns.
        GameEvents.ReceiveTicket.Invoke(new GiftItem
        {
            UserId = "1234",
            UserName = "System",
            UserPic = null,
            GiftId = (Utils.TimeUtil.GetCurrentUnixTimeStamp() + giftIdOffset).ToString(),
            GiftType = (int)GiftType.SkillTicket,
            GiftCount = count,
            Timestamp = 10
        });
    }

    /// <summary>
    /// 发送分数道具至邮箱
    /// </summary>
    public void SendScoreTicketToMail(int count, int giftIdOffset)
    {
        // Timestamp is the fixed value 10 in every sender; only GiftId carries the current time.
        GameEvents.ReceiveTicket.Invoke(new GiftItem
        {
            UserId = "1234",
            UserName = "System",
            UserPic = null,
            GiftId = (Utils.TimeUtil.GetCurrentUnixTimeStamp() + giftIdOffset).ToString(),
            GiftType = (int)GiftType.ScoreTicket,
            GiftCount = count,
            Timestamp = 10
        });
    }

    /// <summary>
    /// 发送金币道具至邮箱
    /// </summary>
    public void SendCoinTicketToMail(int count, int giftIdOffset)
    {
        // Every mailed gift carries the same UserId, UserName and null UserPic.
        GameEvents.ReceiveTicket.Invoke(new GiftItem
        {
            UserId = "1234",
            UserName = "System",
            UserPic = null,
            GiftId = (Utils.TimeUtil.GetCurrentUnixTimeStamp() + giftIdOffset).ToString(),
            GiftType = (int)GiftType.CoinTicket,
            GiftCount = count,
            Timestamp = 10
        });
    }

    /// <summary>
    /// 发送时间道具至邮箱
    /// </summary>
    public void SendTimeTicketToMail(int count, int giftIdOffset)
    {
        // count is passed through unchecked, so zero or a negative value is stored in the gift as
        // given.
        GameEvents.ReceiveTicket.Invoke(new GiftItem
        {
            UserId = "1234",
            UserName = "System",
            UserPic = null,
            GiftId = (Utils.TimeUtil.GetCurrentUnixTimeStamp() + giftIdOffset).ToString(),
            GiftType = (int)GiftType.TimeTicket,
            GiftCount = count,
            Timestamp = 10
        });
    }

    /// <summary>
    /// 发送爆炸道具至邮箱
    /// </summary>
    public void SendBubbleTicketToMail(int count, int giftIdOffset)
    {
        // Follows the same GiftId rule, so several gifts sent in one second need distinct
        // giftIdOffset values.
        GameEvents.ReceiveTicket.Invoke(new GiftItem
        {
            UserId = "1234",
            UserName = "System",
            UserPic = null,
            GiftId = (Utils.TimeUtil.GetCurrentUnixTimeStamp() + giftIdOffset).ToString(),
            GiftType = (int)GiftType.BubbleTicket,
            GiftCount = count,
            Timestamp = 10
        });
    }

    /// <summary>
    /// 发送缩减道具至邮箱
    /// </summary>
    public void SendReduceTicketToMail(int count, int giftIdOffset)
    {
        // Only GiftType tells this gift apart from the other ticket kinds in the stored list.
        GameEvents.ReceiveTicket.Invoke(new GiftItem
        {
            UserId = "1234",
            UserName = "System",
            UserPic = null,
            GiftId = (Utils.TimeUtil.GetCurrentUnixTimeStamp() + giftIdOffset).ToString(),
            GiftType = (int)GiftType.ReduceTicket,
            GiftCount = count,
            Timestamp = 10
        });
    }

    /// <summary>
    /// 发送普通礼包至邮箱
    /// </summary>
    public void SendNormalChestTicketToMail(int count, int giftIdOffset)
    {
        // The stored entry is appended after any earlier gifts; nothing here removes or merges
        // entries.
        GameEvents.ReceiveTicket.Invoke(new GiftItem
        {
            UserId = "1234",
            UserName = "System",
            UserPic = null,
            GiftId = (Utils.TimeUtil.GetCurrentUnixTimeStamp() + giftIdOffset).ToString(),
            GiftType = (int)GiftType.NormalChestTicket,
            GiftCount = count,
            Timestamp = 10
        });
    }

    /// <summary>
    /// 发送高级礼包至邮箱
    /// </summary>
    public void SendPremiumChestTicketToMail(int count, int giftIdOffset)
    {
        // GiftType.PremiumChestTicket is cast to int before it is stored in the gift.
        GameEvents.ReceiveTicket.Invoke(new GiftItem
        {
            UserId = "1234",
            UserName = "System",
            UserPic = null,
            GiftId = (Utils.TimeUtil.GetCurrentUnixTimeStamp() + giftIdOffset).ToString(),
            GiftType = (int)GiftType.PremiumChestTicket,
            GiftCount = count,
            Timestamp = 10
        });
    }

    #endregion
}
