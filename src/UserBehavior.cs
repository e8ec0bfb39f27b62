/*
 * 需要把下面的打点信息发给Data 
 * */


using DG.Tweening.Plugins;
/// <summary>
/// Each method sends one Firebase event through RecordUserBehavior, which attaches the current
/// level order as info. Most methods also send a category/action/label event through
/// PlatformUtils.ReportEvent. The three Home add methods send to Firebase only, and PlayFinish
/// sends a real-time event instead.
/// </summary>
public class UserBehavior
{
    #region Singleton
    /// <summary>
    /// Created once by the static initializer, so Instance is never null.
    /// </summary>
    static UserBehavior instance = new UserBehavior();
    public static UserBehavior Instance
    {
        get
        {
            return instance;
        }
    }
    #endregion


    // 首页
    public void HomePlayTutorial()                                      // 首页  进入教学关
    {
        // No format arguments are passed, so the name is sent exactly as written.
        FirebaseAnalyticsUtil.RecordUserBehavior("Home_play_tutorial");

        PlatformUtils.ReportEvent("home", "tutorial", "");
    }

    public void HomePlay()                                              // 首页     进入游戏
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Home_play");

        PlatformUtils.ReportEvent("home", "play", "");
    }

    public void HomeAddCoins()
    {
        // Firebase only; no platform event is reported for this button.
        FirebaseAnalyticsUtil.RecordUserBehavior("Home_add_coins");
    }                                    // 首页     金币处添加按钮
    public void HomeAddGems()
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Home_add_gems");
    }                                     // 首页     宝石添加按钮
    public void HomeAddLives()
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Home_add_lives");
    }                                     // 首页     体力附近添加按钮

    public void HomeSettings()                                          // 首页     设置按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Home_settings");

        PlatformUtils.ReportEvent("home", "settings", "");
    }

    public void HomeCollection()                                        // 首页     图鉴按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Home_collection");

        PlatformUtils.ReportEvent("home", "collection", "");
    }

    public void HomeRanking()                                           // 首页    排行榜按钮  
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Home_ranking");

        PlatformUtils.ReportEvent("home", "ranking", "");
    }

    public void HomeLevelChest()                                        // 首页     关卡奖励宝箱按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Home_level_chest");

        PlatformUtils.ReportEvent("home", "level_chest", "");
    }

    public void HomeStarChest()                                         // 首页     星星奖励宝箱按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Home_star_chest");

        PlatformUtils.ReportEvent("home", "star_chest", "");
    }

    //商店
    public void CoinStoreBuy(int gems)                         // 从宝石换金币进入金币窗口     确认购买按钮
    {
        // For 100 gems the Firebase name is "CoreStore_gem100", while the platform category is
        // "coin_store_buy" with "100" as the action.
        FirebaseAnalyticsUtil.RecordUserBehavior("CoreStore_gem{0}", gems);

        PlatformUtils.ReportEvent("coin_store_buy", gems.ToString(), "");
    }

    public void GemStoreBuy(string sku)                                        // 宝石商店      确认购买按钮
    {
        // The sku becomes part of the Firebase event name, so each sku appears as a separate event
        // there.
        FirebaseAnalyticsUtil.RecordUserBehavior("GemStore_{0}", sku);

        PlatformUtils.ReportEvent("gem_store_buy", sku, "");
    }

    public void LifeStoreBuy(int gems)                         // 从宝石换体力         确认购买按钮
    {
        // For 50 gems this gives "LifeStore_gem50" and a platform action of "50".
        FirebaseAnalyticsUtil.RecordUserBehavior("LifeStore_gem{0}", gems);

        PlatformUtils.ReportEvent("life_store_buy", gems.ToString(), "");
    }

    public void PetStoreClickChest()                               // 宠物商店      点击普通宝箱按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("PetStore_basic_chest");

        PlatformUtils.ReportEvent("petstore", "click_chest", "");
    }

    public void PetStoreOpenChest()                                // 宠物商店      打开普通宝箱
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("PetStore_basic_chest_open");

        PlatformUtils.ReportEvent("petstore", "open_chest", "");
    }

    //选关
    public void BonusItemsSelect(BonusItemType itemType)                              // 选关              道具选择（如果五选四就发送五选四的打点）
    {
        // Stays null for any type not listed below. string.Format renders a null argument as
        // empty, giving "BonusItems_", and the platform event receives a null action.
        string itemName = null;
        switch (itemType)
        {
            case BonusItemType.Score:
                itemName = "score";
                break;
            case BonusItemType.Coin:
                itemName = "coin";
                break;
            case BonusItemType.Time:
                itemName = "time";
                break;
            case BonusItemType.Bubble:
                itemName = "bubble";
                break;
            case BonusItemType.Reduce:
                // Reduce is reported as "5to4" in both events.
                itemName = "5to4";
                break;
            default: break;
        }
        FirebaseAnalyticsUtil.RecordUserBehavior("BonusItems_{0}", itemName);

        PlatformUtils.ReportEvent("bonus_items_select", itemName, "");
    }

    public void BonusItemsPlay()                                        // 选关              道具页景点go
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("BonusItems_play");

        PlatformUtils.ReportEvent("bonus_items", "play", "");
    }

    //游玩界面
    public void PlayStart(int times)                             // 游玩界面        开始游戏时
    {
        // The times argument is embedded in the name, so 3 gives "Play_start_3".
        FirebaseAnalyticsUtil.RecordUserBehavior("Play_start_{0}", times);

        PlatformUtils.ReportEvent("play_start", times.ToString(), "");
    }

    public void PlayPause()                                         // 游戏界面      暂停按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Play_pause");

        PlatformUtils.ReportEvent("play_pause", "", "");
    }

    public void PlaySkill()                                         // 游戏界面      技能按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Play_skill");

        PlatformUtils.ReportEvent("play_skill", "", "");
    }

    public void PlayShuffle()                                       // 游戏界面      打乱按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Play_shuffle");

        PlatformUtils.ReportEvent("play_shuffle", "", "");
    }

    public void PlayFinish(int times, int score, int coins, int maxCombo)  // 游戏界面      结算分数时
    {
        // For times 3, score 1200, coins 50 and maxCombo 7 this gives "Play_finish_3_1200_50_7".
        FirebaseAnalyticsUtil.RecordUserBehavior("Play_finish_{0}_{1}_{2}_{3}", times, score, coins, maxCombo);

        // Both placeholders read argument 0, so times 3 gives "L003_003", padded to three digits.
        string eventName = string.Format("L{0:000}_{0:000}", times);
        // Joins the results with "@", so the example above gives "1200@50@7".
        string track = string.Format("{0}@{1}@{2}", score, coins, maxCombo);
        PlatformUtils.ReportRealTimeEvent("level_finish", eventName, track);
    }

    //好友列表
    public void FriendListSendHeart()                              // 好友列表    点击发送爱心（发送好友心方）
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("FriendList_send_heart");

        PlatformUtils.ReportEvent("friendList", "send_heart", "");
    }

    //邮箱界面
    public void MailBoxEntrance()                                   // 邮箱           从首页进入
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("MailBox_entrance");

        PlatformUtils.ReportEvent("mailbox", "entrance", "");
    }

    public void MailBoxCheck()                             // 邮箱         领取邮件
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("MailBox_check");

        PlatformUtils.ReportEvent("mailbox", "check", "");
    }

    //设置界面
    public void SettingsMusic(bool isOn)                                 // 设置        音乐开关按钮
    {
        // Sends "Settings_music_on" or "Settings_music_off", and the same on/off word as the
        // platform label.
        FirebaseAnalyticsUtil.RecordUserBehavior("Settings_music_{0}", isOn ? "on" : "off");

        PlatformUtils.ReportEvent("settings", "music", isOn ? "on" : "off");
    }

    public void SettingsRateUs()                                         // 设置     去fb给我们发评价的按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Settings_rate_us");

        PlatformUtils.ReportEvent("settings", "rate_us", "");
    }

    public void SettingsFeedback()                                       // 设置     帮助和反馈按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Settings_feedback");

        PlatformUtils.ReportEvent("settings", "feedback", "");
    }

    public void SettingsShare()                                          // 设置    分享游戏按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Settings_share");

        PlatformUtils.ReportEvent("settings", "share", "");
    }

    public void SettingsLogin(bool isLogin)                               // 设置        登陆、注销按钮
    {
        // The name is chosen between two literals rather than formatted, giving "Settings_login"
        // or "Settings_logout".
        FirebaseAnalyticsUtil.RecordUserBehavior(isLogin ? "Settings_login" : "Settings_logout");

        PlatformUtils.ReportEvent("settings", isLogin ? "login" : "logout", "");
    }

    //登录界面
    public void Login()                                                    // 发起登录请求时
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Login_login");

        PlatformUtils.ReportEvent("login", "login", "");
    }

    public void Logout()                                                    // 发起注销请求时
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Login_logout");

        PlatformUtils.ReportEvent("login", "logout", "");
    }

    public void LoginResult(bool isSuccess)                            // 收到后端登陆结果时
    {
        // Sends "Login_success" or "Login_fail", and the matching platform action.
        FirebaseAnalyticsUtil.RecordUserBehavior("Login_{0}", isSuccess ? "success" : "fail");

        PlatformUtils.ReportEvent("login", isSuccess ? "success" : "fail", "");
    }

    //图鉴界面
    public void CollectionSelect()                                  // 图鉴      选择角色时
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Collection_select");

        PlatformUtils.ReportEvent("collection", "select", "");
    }

    public void CollectionAddLevel()                                // 图鉴技能升级按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Collection_add_level");

        PlatformUtils.ReportEvent("collection", "add_level", "");
    }

    public void CollectionUnlockLevel()                             // 图鉴技能解锁按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Collection_unlock_level");

        PlatformUtils.ReportEvent("collection", "unlock_level", "");
    }

    public void CollectionAddSkill()                                // 图鉴图鉴添加按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Collection_add_skill");

        PlatformUtils.ReportEvent("collection", "add_skill", "");
    }

    public void CollectionShop()                                    // 图鉴商店的按钮
    {
        FirebaseAnalyticsUtil.RecordUserBehavior("Collection_shop");

        // The Firebase name is "Collection_shop", while the platform action is "click_shop".
        PlatformUtils.ReportEvent("collection", "click_shop", "");
    }
}
