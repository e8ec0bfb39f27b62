/*
 * Turns a player's bonus items into the settings for one round. StartSession builds a new session
 * and stores it in the static CurrentSession, which other code reads. The constructor picks the
 * round's characters once, so a later change to BonusItems alters the computed properties but not
 * Characters. Each property maps one bonus flag to a value and reads the flag again every time it
 * is read.
 */
using PublicSDK;
using System.Collections.Generic;

/// <summary>
/// 游戏场次，每个场次开始时，都需要创建一个新得场次实例
/// </summary>
public class GameSession
{ 
    /// <summary>
    /// 当前场次SESSION
    /// </summary>
    public static GameSession CurrentSession { get; private set; }
    public static GameSession StartSession(GameBonusItems bonusItems)
    {
        CurrentSession = new GameSession(bonusItems);
        return CurrentSession;
    }
    public GameSession(GameBonusItems items = null)
    {        
        // A null argument becomes an empty item set with every flag false, so every property takes
        // its default branch.
        BonusItems = items ?? new GameBonusItems() ;
        // BonusItems must be assigned first, because TsumTypeCount reads it here to choose 4 or 5
        // character types.
        Characters = CharacterCollection.Instance.GetGameCharacters(TsumTypeCount );
    }
    /// <summary>
    /// 当前场次Tsum种类
    /// </summary>
    public int TsumTypeCount
    {
      get {  return BonusItems.HasReduceBonus ? 4 : 5; }
    }
    /// <summary>
    /// 当前场次消除泡泡所需Tsum数量
    /// </summary>
    public int BubbleRequredTsumCount
    {
        get { return BonusItems.HasBubbleBonus ? 6 : 7; }
    }
    /// <summary>
    /// 游戏时间
    /// </summary>
    public int GameTime
    {
        get { return BonusItems.HasTimeBonus ? GameData.totalTime + GameData.bonusTime : GameData.totalTime; }
    }
    /// <summary>
    /// 额外得分比例
    /// </summary>
    public float BonusScore
    {
        // With the score bonus the extra ratio is 0.1, otherwise it is 0.
        get { return BonusItems.HasScoreBonus ? .1f : 0; }
    }
    /// <summary>
    /// 额外得金币比例
    /// </summary>
    public float BonusCoin
    {
        get
        {
            return BonusItems.HasCoinBonus? ProbabilityConfig.Instance.GetCoinMultiple():0;
        }
    }
    /// <summary>
    /// 是否有额外经验
    /// </summary>
    public bool HasExpBonus { get { return BonusItems.HasExpBonus; } }
    public List<Character> Characters { get; private set; }

    public GameBonusItems BonusItems { get; set; }
    

   
}
