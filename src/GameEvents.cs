/*
 * Holds the game's shared events as static readonly fields, so any code can add listeners or
 * invoke them without a reference to the sender. They cover game flow, skills, final rewards,
 * messages, login, payment, the guide and upgrades. BlockFlyInfo is the payload of BlockFlyEvent.
 * ExplodeData and SortingInfo are plain data holders kept beside them.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 游戏通用事件
/// </summary>
public class GameEvents
{
    #region 游戏核心事件

    /// <summary>
    /// Being static readonly, each field holds one instance for the whole run. Listeners stay
    /// attached until they are removed.
    /// </summary>
    public static readonly UnityEvent GameReady = new UnityEvent();
    public static readonly UnityEvent GameOver = new UnityEvent();
    public static readonly GameEvent<int> GameAddTime = new GameEvent<int>();

    #endregion

    #region Tsum技能事件

    /// <summary>
    /// This field is typed as the base UnityEvent but built as a GameEvent subclass, so users see
    /// only the UnityEvent API. Several fields below follow the same pattern.
    /// </summary>
    public static readonly UnityEvent<TsumSkillType, TsumSkillContext> SkillExecuteEvent =
        new GameEvent<TsumSkillType, TsumSkillContext>();

    public static readonly UnityEvent<Block, TsumSkillType, TsumSkillContext> AddConnectBlockEvent =
        new GameEvent<Block, TsumSkillType, TsumSkillContext>();

    public static readonly UnityEvent<int, TsumSkillType, TsumSkillContext> AddRandomBlockEvent =
        new GameEvent<int, TsumSkillType, TsumSkillContext>();


    /// <summary>
    /// 方块飞行事件，因为block是combine，所以只会是leader才触发飞泡动画
    /// </summary>
    public static readonly UnityEvent<BlockFlyInfo> BlockFlyEvent = new GameEvent<BlockFlyInfo>();

    #endregion

    #region Final

    /// <summary>
    /// The invoker passes an Action together with the event, which listeners can call back.
    /// </summary>
    public static readonly UnityEvent<Action> FinalBubbleRewardEvent =
        new GameEvent<Action>();

    /// <summary>
    /// Listeners get a ScoreInfo plus an Action supplied by the invoker.
    /// </summary>
    public static readonly UnityEvent<ScoreInfo, Action> FinalSkillSelectEvent =
        new GameEvent<ScoreInfo, Action>();

    public static readonly UnityEvent<FinalRewardInfo> FinalSkillRewardEvent =
        new GameEvent<FinalRewardInfo>();


    #endregion

    #region 页面跳转事件

    public static readonly UnityEvent<int> EnergyCountDownChangeEvent =
        new GameEvent<int>();

    #endregion

    #region 消息中心相关事件

    public static readonly UnityEvent UserUploadedFriends =
        new UnityEvent();

    public static readonly GameEvent<GiftItem> GiftChecked =
        new GameEvent<GiftItem>();

    public static readonly GameEvent<GiftItem> ReceiveTicket =
        new GameEvent<GiftItem>();

    public static readonly GameEvent<int> GiftCountChanged =
        new GameEvent<int>();

    #endregion

    #region 登录系统

    public static readonly GameEvent<UserInfo> UserLoginSuccess =
        new GameEvent<UserInfo>();

    public static readonly GameEvent<string> UserLoginFail =
        new GameEvent<string>();

    public static readonly GameEvent<bool> LoginSuccessSetActive =
        new GameEvent<bool>();

    public static readonly UnityEvent LogOutSuccess =
        new UnityEvent();

    public static readonly GameEvent<bool> LogOutSetActive =
        new GameEvent<bool>();

    #endregion

    #region 支付

    /// <summary>
    /// Lazy creates the event only on the first access to Value, using GameEvent's parameterless
    /// constructor. Listeners and invokers must go through PaymentSuccess.Value.
    /// </summary>
    public static readonly Lazy<GameEvent<string>> PaymentSuccess =
        new Lazy<GameEvent<string>>();

    #endregion

    #region 游戏内游戏角色技能逻辑事件

    /// <summary>
    /// These two events take no arguments, so listeners learn only that the moment occurred.
    /// </summary>
    public static readonly UnityEvent SkillBeginEvent = new UnityEvent();
    public static readonly UnityEvent SkillFinishEvent = new UnityEvent();

    #endregion

    #region 引导

    public static readonly UnityEvent GameStartReadyGo = new UnityEvent();
    public static readonly UnityEvent HomeStartReduceEnergy = new UnityEvent();
    public static readonly UnityEvent GuideGameOver = new UnityEvent();
    public static readonly UnityEvent GuideStartTsumEnter = new UnityEvent();
    public static readonly UnityEvent GuideStartTsumSkill = new UnityEvent();
    /// <summary>
    /// This event takes an int argument, while its exit counterpart takes none.
    /// </summary>
    public static readonly UnityEvent<int> KeyAnimationEnter = new GameEvent<int>();
    public static readonly UnityEvent KeyAnimationExit = new UnityEvent();

    #endregion

    #region 人物升级

    //技能升级成功
    public static readonly GameEvent<Character> UpGradeSkillLevel =
        new GameEvent<Character>();


    //人物升级，true-技能，false-暴击
    public static readonly GameEvent<Character, bool> UpGradeLevel =
        new GameEvent<Character, bool>();
    
    //Tsum高倍率奖励：触发格子扩展后给1s延时，格子扩展动画播完后在做下一步操作
    public static readonly UnityEvent UpGradeLevelTsumCell =
        new UnityEvent();
    
    #endregion
}

/// <summary>
/// Holds a block's sprite, rotation, position and id, plus a callback slot.
/// </summary>
public class BlockFlyInfo
{
    public bool isLeader;
    public Quaternion rotation;
    public Vector3 position;
    public Sprite sprite;
    public int blockID;
    public Action onComplete;

    public BlockFlyInfo()
    {
    }
}

/// <summary>
/// A field bag with no behaviour. Every field stays null, zero or false until it is assigned.
/// </summary>
public class ExplodeData
{
    public Canvas canvas;
    public Transform coinText;

    public int index;
    public int explodeCount;
    public int scoreCount;
    public bool isBubbleExplode;
    public int animCount;
    public bool isFever;
    public bool isSkillExplode;

    public bool isSilentExplode; //是否无动效
}

/// <summary>
/// Pairs a layer value with an order value, and both start at 0.
/// </summary>
public class SortingInfo
{
    public int layer;
    public int order;
}
