/*
 * Keeps the player's account progress (level, experience, coins, diamonds, best score, play count
 * and energy) in one shared instance. The constructor loads every value from KVStorage, and Save
 * writes all of them back after each change. Experience becomes levels through the per-level
 * thresholds in GameplayRules.LevelsConfig, and LevelIndex -1 marks that the last level has been
 * passed. While energy is below InitEnergy it refills by one every 15 minutes. StartCountDownTime
 * holds the Unix time the current refill period began, its setter starts or stops the "wmengy"
 * countdown, and each tick of that countdown calls AutoFillEnergy.
 */
using UnityEngine;
using UnityEngine.Events;
using Utils;

public class AccountRecord
{
    private static AccountRecord instance = new AccountRecord();

    #region 常量定义
    public const int InitEnergy = 5;
    #endregion

    #region 数据定义
    public int LevelIndex { get; private set; }
    /// <summary>
    /// One-based level number; when LevelIndex is -1 (past the last level) this gives 0.
    /// </summary>
    public int LevelOrder { get { return LevelIndex + 1; } }

    public int Exp { get; private set; }

    /// <summary>
    /// Progress through the current level as a whole percentage, Exp * 100 / threshold, rounded
    /// down, and fixed at 100 when LevelIndex is -1.
    /// </summary>
    public int ExpPer { get; private set; }
    public int Coins { get; private set; }
    public int MaxScore { get; private set; }
    public int Diamonds { get; private set; }

    private int energys;
    /// <summary>
    /// Unix time in seconds when the running refill period began; 0 means no refill timer is
    /// running.
    /// </summary>
    private int startCountDownTime;//倒计时
    #endregion

    public static AccountRecord Instance
    {
        get { return instance; }
    }

    public int TotalPlayTimes
    {
        get; private set;
    }

    #region 事件监听
    /// <summary>
    /// LevelChangedEvent receives the new LevelIndex, which is -1 after the last level; the Change
    /// methods pass the signed amount of the change to the other events.
    /// </summary>
    public UnityEvent<int> LevelChangedEvent = new UnityGameEvent<int>();
    public UnityEvent<int> ExpChangedEvent = new UnityGameEvent<int>();
    public UnityEvent<int> CoinChangedEvent = new UnityGameEvent<int>();
    public UnityEvent<int> EnergyChangedEvent = new UnityGameEvent<int>();
    public UnityEvent<int> DiamondChangedEvent = new UnityGameEvent<int>();
    #endregion

    #region 初始化
    private AccountRecord()
    {
        LevelIndex = KVStorage.GetInt("level");
        Exp = KVStorage.GetInt("exp");
        Coins = KVStorage.GetInt("coins");
        MaxScore = KVStorage.GetInt("max_score");
        Diamonds = KVStorage.GetInt("diamonds");
        // Energy starts full at InitEnergy when nothing is stored; the event fields are already
        // initialised here, so the setter raises EnergyChangedEvent if the loaded value differs
        // from 0.
        Energy = KVStorage.GetInt("energy", InitEnergy);
        // Assigning a non-zero stored time restarts the refill countdown with whatever is left of
        // the saved period.
        StartCountDownTime = KVStorage.GetInt("wm_cdt");
        TotalPlayTimes = KVStorage.GetInt("total_times");

        // ExpPer is not stored, so it is recomputed from Exp and the current threshold; e.g. Exp
        // 30 against a threshold of 120 gives 25.
        if (LevelIndex == -1)
        {
            ExpPer = 100;
        }
        else
        {
            int expThreshold = Singleton<GameplayRules>.Instance.LevelsConfig[LevelIndex];
            ExpPer = Exp * 100 / expThreshold;
        }

        // Grants the hearts earned while the game was closed, measured from the saved
        // StartCountDownTime.
        if (Energy < InitEnergy)
        {
            AutoFillEnergy();
        }
    }

    /// <summary>
    /// Writes every field, not only the changed one, then flushes, so each change method costs a
    /// full save.
    /// </summary>
    void Save()
    {
        KVStorage.SetInt("level", LevelIndex);
        KVStorage.SetInt("exp", Exp);
        KVStorage.SetInt("coins", Coins);
        KVStorage.SetInt("max_score", MaxScore);
        KVStorage.SetInt("diamonds", Diamonds);
        KVStorage.SetInt("energy", Energy);
        KVStorage.SetInt("wm_cdt", StartCountDownTime);
        KVStorage.SetInt("total_times", TotalPlayTimes);
        KVStorage.Flush();
    }
    #endregion

    #region 功能接口
    public void PlayFinish(int score, int coins)
    {
        // Counts the finished round and persists the new total.
        ++TotalPlayTimes;
        Save();
    }

    public void AddExp(int exp)
    {
        ChangeExp(exp);
    }

    private void ChangeExp(int exp)
    {
        // Exp grows even at LevelIndex -1, where ExpPer stays pinned at 100 and the branch returns
        // before ExpChangedEvent is raised.
        Exp += exp;

        if (LevelIndex == -1)
        {
            ExpPer = 100;
            Save();
            return;
        }
        if (LevelIndex < Singleton<GameplayRules>.Instance.LevelsConfig.Length)
        {
            int expThreshold = Singleton<GameplayRules>.Instance.LevelsConfig[LevelIndex];
            // A single comparison, so one call advances at most one level and the surplus stays in
            // Exp. Example: threshold 100, Exp 80, add 50 gives 130, so Exp becomes 30, LevelIndex
            // rises, and with a next threshold of 200 ExpPer becomes 15.
            if (Exp >= expThreshold)
            {
                Exp -= expThreshold;
                LevelIndex++;

                // Moving past the last configured level switches to the -1 max-level state, which
                // LevelChangedEvent then reports.
                if (LevelIndex >= Singleton<GameplayRules>.Instance.LevelsConfig.Length)
                {
                    LevelIndex = -1;
                    ExpPer = 100;
                }
                else
                {
                    int nextThreshold = Singleton<GameplayRules>.Instance.LevelsConfig[LevelIndex];
                    ExpPer = Exp * 100 / nextThreshold;
                }

                LevelChangedEvent.Invoke(LevelIndex);
            }
            else
            {
                ExpPer = Exp * 100 / expThreshold;
            }
        }

        // Carries the amount added, not the new Exp total.
        ExpChangedEvent.Invoke(exp);
        Save();
    }

    //是否升级
    public bool IsLevelUpgrade(int exp)
    {
        // Tests the given amount alone against the current level's threshold, without adding the
        // Exp already held; always false at LevelIndex -1.
        return LevelIndex != -1 && exp >= Singleton<GameplayRules>.Instance.LevelsConfig[LevelIndex];
    }

    public void AddCoins(int count)
    {
        ChangeCoins(count);
    }

    public void ReduceCoins(int count)
    {
        ChangeCoins(-count);
    }

    private void ChangeCoins(int coins)
    {
        // The event carries the signed delta, e.g. -20 after ReduceCoins(20).
        Coins += coins;
        CoinChangedEvent.Invoke(coins);
        Save();
    }

    public void AddDiamonds(int count)
    {
        ChangeDiamonds(count);
    }

    public void ReduceDiamonds(int count)
    {
        ChangeDiamonds(-count);
    }

    private void ChangeDiamonds(int diamonds)
    {
        Diamonds += diamonds;
        DiamondChangedEvent.Invoke(diamonds);
        Save();
    }

    public bool UpdateScore(int score)
    {
        // Strictly greater: matching the best score returns false and saves nothing.
        if (score > MaxScore)
        {
            MaxScore = score;
            Save();
            return true;
        }

        return false;
    }

    public int Energy
    {
        get
        {
            return energys;
        }
        private set
        {
            // Raises EnergyChangedEvent with the new total only when the value actually changes.
            if (value != energys)
            {
                energys = value;
                EnergyChangedEvent.Invoke(energys);
            }
        }
    }

    public int StartCountDownTime
    {
        get
        {
            return startCountDownTime;
        }
        private set
        {
            if (value == startCountDownTime)
            {
                return;
            }

            startCountDownTime = value;


            // Example: start 1000, now 1300 gives 1000 + 900 - 1300 = 600 seconds left on the
            // countdown.
            if (startCountDownTime > 0)
            {
                int currentTime = TimeUtil.GetCurrentUnixTimeStamp();
                int countDownSeconds = StartCountDownTime + EnergyAutoFillSeconds - currentTime;
                CountDownCenter.DefaultCenter.StartCountDown(countDownSeconds, "wmengy", OnEnergyCountDownUpdate);
            }
            else
            {
                CountDownCenter.DefaultCenter.StopCountDown("wmengy");
            }
        }
    }

    /// <summary>
    /// When lives are full after adding, no refill timer should be running, so it is cleared before
    /// adding.
    /// </summary>
    public void AddEnergy(int count)
    {
        if (Energy + count >= InitEnergy)
        {
            StartCountDownTime = 0;
        }

        ChangeEnergy(count);
    }

    public void ReduceEnergy(int count)
    {
        // The refill period begins only when energy drops from full; if a timer is already
        // running, its start time is kept so progress toward the next heart is not lost.
        if (IsHeartsFull())
        {
            StartCountDownTime = TimeUtil.GetCurrentUnixTimeStamp();
        }
        ChangeEnergy(-count);
    }


    private void ChangeEnergy(int energy)
    {
        Energy += energy;
        // Listeners receive this invocation with the delta after the setter's invocation with the
        // new total.
        EnergyChangedEvent.Invoke(energy);
        Save();
    }

    public int GetHeartCountingTimeLeft()
    {
        int now = TimeUtil.GetCurrentUnixTimeStamp();
        // Only meaningful while StartCountDownTime is above 0; with no timer this is 900 minus the
        // current timestamp.
        return StartCountDownTime + EnergyAutoFillSeconds - now;
    }

    private const int EnergyAutoFillSeconds = 15 * 60;//15分钟

    private void OnEnergyCountDownUpdate(int seconds)
    {
        GameEvents.EnergyCountDownChangeEvent.Invoke(seconds);
        // Runs on every tick; AutoFillEnergy returns early until a full 15-minute period has
        // passed.
        AutoFillEnergy();
    }

    public void AutoFillEnergy()
    {
        if (Energy >= InitEnergy)
        {
            return;
        }
        int currentTimeStamp = TimeUtil.GetCurrentUnixTimeStamp();
        // If StartCountDownTime is 0 while energy is below the cap, the difference is the whole
        // timestamp and energy is filled to the cap.
        int timeDiff = currentTimeStamp - StartCountDownTime;

        if (timeDiff < EnergyAutoFillSeconds)
        {
            return;
        }

        // Only whole periods count, and the start time moves forward by them so the leftover
        // seconds still count toward the next heart. Example: energy 2, start 1000, now 3000 gives
        // a difference of 2000, 2 hearts, start 2800, energy 4 and a countdown of 2800 + 900 -
        // 3000 = 700.
        int energyToFill = timeDiff / EnergyAutoFillSeconds;
        StartCountDownTime += energyToFill * EnergyAutoFillSeconds;
        // If the refill would reach the cap, lives are set to exactly InitEnergy and the
        // countdown ends.
        if (energyToFill + Energy >= InitEnergy)
        {
            if (InitEnergy - Energy > 0)
            {
                Energy += (InitEnergy - Energy);
            }
            StartCountDownTime = 0;
        }
        else
        {
            Energy += energyToFill;
        }

        if (StartCountDownTime > 0)
        {
            int countDownSeconds = StartCountDownTime + EnergyAutoFillSeconds - currentTimeStamp;
            CountDownCenter.DefaultCenter.StartCountDown(countDownSeconds, "wmengy", OnEnergyCountDownUpdate);
        }
        else
        {
            CountDownCenter.DefaultCenter.StopCountDown("wmengy");
        }
        Save();
    }

    public bool IsHeartsFull()
    {
        return Energy >= InitEnergy;
    }
    #endregion
}
