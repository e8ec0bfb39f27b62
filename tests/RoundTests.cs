/*
 * Plays rounds end to end. OpenPlayDialog and StartRound walk from the home scene to a running
 * board, Board lists the live blocks that are not exploding, and LinkedThree, Row and DragOver
 * pick or place blocks and swipe through them. The tests check what bonus items cost in coins and
 * tickets, chain scoring and the refill to 45 blocks, bubbles, fever, pause, and the results after
 * time-up. AfterTick lines waits up with the round clock, so a time read before an action can be
 * compared with one read after it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// A timed round from the home screen's Play button to the results, played through the scenes,
/// taps and drags.
/// </summary>
public class RoundTests : TestGame
{
    /// <summary>Home with the tutorial done and these coins, then Play.</summary>
    protected static void OpenPlayDialog(int coins)
    {
        Load("Home");
        KVStorage.SetInt("Guide_step", 5);
        AccountRecord.Instance.AddCoins(coins);
        Wait(1);
        Click("playBtn");
    }

    /// <summary>Play, Start, and the board dropped after ready-go.</summary>
    protected static void StartRound()
    {
        OpenPlayDialog(0);
        Click("startBtn");
        // Three seconds is what these tests allow for ready-go and the drop; every later check of
        // Board().Count expects 45 blocks after it.
        Wait(3);
    }

    /// <summary>
    /// Blocks still bursting are left out, so counts taken after a clear see only what remains or
    /// has refilled.
    /// </summary>
    protected static List<Block> Board()
    {
        return Player.Objects.Where(o => o.activeInHierarchy).Select(o => o.TryGetComponent(out Block b) ? b : null)
            .Where(b => b != null && !b.IsExplode).ToList();
    }

    protected static int Score()
    {
        return ScoreManager.Instance.GetScoreInfo().score;
    }

    /// <summary>
    /// Three linked blocks of one kind, each beyond a finger's reach (1.2) of the others and of any
    /// other block of that kind, or, when the board has none, three laid in a row above it.
    /// </summary>
    protected static Block[] LinkedThree()
    {
        List<Block> board = Board();
        // Only positive BlockIds are tried, and GroupBy keeps the board's order within each kind.
        foreach (var kind in board.Where(b => b.BlockId > 0).GroupBy(b => b.BlockId))
        {
            // The first block must be more than 0.6 from every other block of any kind, so a swipe
            // starting on it touches nothing else.
            foreach (Block a in kind.Where(a => board.All(o => o == a || Near(o, a) > 0.6f)))
            {
                foreach (Block b in kind.Where(b => b != a && a.CanConnectTo(b)))
                {
                    foreach (Block c in kind.Where(c => c != a && c != b && b.CanConnectTo(c)))
                    {
                        var three = new[] { a, b, c };
                        // Each chosen block must be more than 1.3 from every other block of its
                        // kind, so the swipe cannot pick up a fourth block and the three link only
                        // through CanConnectTo.
                        if (three.All(t => kind.All(o => o == t || Near(o, t) > 1.3f)))
                        {
                            return three;
                        }
                    }
                }
            }
        }
        // When no such triple exists, three blocks of the commonest kind are laid in a line where
        // they link one after another.
        return Row(3);
    }

    /// <summary>
    /// Lays count blocks of one kind (the most common unless given) in a row above the board, 1.6
    /// apart: each links to the next only, out of a finger's reach of it.
    /// </summary>
    protected static Block[] Row(int count, int kind = 0)
    {
        // With kind 0 every positive kind qualifies and the largest group wins; with a kind given,
        // only that group is left. First throws when no block qualifies, and Take returns fewer
        // than count when the group is smaller.
        Block[] row = Board().Where(b => b.BlockId > 0 && (kind == 0 || b.BlockId == kind)).GroupBy(b => b.BlockId)
            .OrderByDescending(g => g.Count()).First().Take(count).ToArray();
        for (int i = 0; i < row.Length; i++)
        {
            // x runs -4.8, -3.2, -1.6 and so on at y 22; with seven blocks the last sits at 1.6 *
            // 6 - 4.8 = 4.8, so a row of seven is centred on 0.
            row[i].transform.position = new Vector3(1.6f * i - 4.8f, 22);
        }
        return row;
    }

    protected static float Near(Block a, Block b)
    {
        return Vector2.Distance(a.transform.position, b.transform.position);
    }

    protected static void DragOver(params Block[] blocks)
    {
        // Positions are read when the method is called, so blocks moved by Row are swiped where
        // they now stand, in the order given.
        Drag(blocks.Select(b => (Vector2)b.transform.position).ToArray());
    }

    /// <summary>Runs frames until the round clock has just ticked, so the next second is whole.</summary>
    protected static int AfterTick()
    {
        string time = TextOf("countDownText");
        // Steps one frame at a time instead of calling Wait, so it stops on the first frame the
        // text changes; it needs a running clock, because a paused clock's text never changes.
        while (TextOf("countDownText") == time)
        {
            Player.Step();
        }
        // The clock text must be a plain whole number of seconds for int.Parse, as the later
        // checks of 63 and 58 expect.
        return int.Parse(TextOf("countDownText"));
    }

    [Fact]
    public void BonusItemsCostCoinsOrATicketGivenBackOnDeselect()
    {
        // The ticket is granted before the dialog opens, so TimeItem takes the ticket and the
        // 500-coin drop comes from ScoreItem.
        TicketManager.Instance.GetTimeTicket(1);
        OpenPlayDialog(1000);
        Assert.NotNull(Find<PlayDialog>());
        Click("ScoreItem");
        Click("TimeItem");
        Assert.Equal(500, AccountRecord.Instance.Coins);
        Assert.Equal(0, TicketManager.Instance.TimeTicket);
        Click("ScoreItem");
        Click("TimeItem");
        Assert.Equal(1000, AccountRecord.Instance.Coins);
        Assert.Equal(1, TicketManager.Instance.TimeTicket);
        NoErrors();
    }

    [Fact]
    public void ClosingThePlaySetupGivesBackItsItems()
    {
        TicketManager.Instance.GetTimeTicket(1);
        OpenPlayDialog(1000);
        Click("ScoreItem");
        Click("TimeItem");
        // Closing without starting must hand back both the coins and the ticket.
        Click("backBtn");
        Assert.Equal(1000, AccountRecord.Instance.Coins);
        Assert.Equal(1, TicketManager.Instance.TimeTicket);
        Assert.Null(Find<PlayDialog>());
        NoErrors();
    }

    [Fact]
    public void TooFewCoinsOpenTheCoinsShop()
    {
        // 400 coins is below the 500 that ScoreItem takes in the test above, so the tap opens the
        // coin shop and spends nothing.
        OpenPlayDialog(400);
        Click("ScoreItem");
        Assert.Equal(400, AccountRecord.Instance.Coins);
        Assert.NotNull(Find<CoinsDialog>());
        NoErrors();
    }

    [Fact]
    public void NoLivesOpenTheEnergyShop()
    {
        OpenPlayDialog(0);
        // Reducing energy by InitEnergy empties every life, so Start fails and the home scene
        // stays up with the energy dialog.
        AccountRecord.Instance.ReduceEnergy(AccountRecord.InitEnergy);
        Click("startBtn");
        Wait(3);
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.NotNull(Find<EnergyDialog>());
        NoErrors();
    }

    [Fact]
    public void TheTimeItemLengthensTheRoundAndTheKindItemLeavesFourKinds()
    {
        // 2800 coins is exactly what TimeItem and ReduceItem cost together, as the later check of
        // 0 coins shows. The clock reads 63 after the first tick, against 58 without items, so
        // TimeItem adds 5 seconds.
        OpenPlayDialog(2800);
        Click("TimeItem");
        Click("ReduceItem");
        Click("startBtn");
        Wait(3);
        Assert.Equal(0, AccountRecord.Instance.Coins);
        Assert.Equal(45, Board().Count);
        // Kinds are counted only among positive BlockIds, the same filter LinkedThree uses.
        Assert.Equal(4, Board().Where(b => b.BlockId > 0).Select(b => b.BlockId).Distinct().Count());
        Assert.Equal(63, AfterTick());
        NoErrors();
    }

    [Fact]
    public void StartSpendsALifeAndDropsTheBoard()
    {
        StartRound();
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Equal(AccountRecord.InitEnergy - 1, AccountRecord.Instance.Energy);
        Assert.Equal(45, Board().Count);
        Assert.False(float.IsNaN(Named("feverProgressImg").GetComponent<RectTransform>().anchoredPosition.x));
        Assert.Equal(58, AfterTick());
        NoErrors();
    }

    [Fact]
    public void AHintSearchThatFindsNoGroupLeavesTheNextChainFree()
    {
        StartRound();
        Drag(new Vector2(0, 40));
        List<Block> board = Board();
        for (int i = 0; i < board.Count; i++)
        {
            // Spreads the blocks 3.5 apart on a grid 9 wide starting at x -14, y 30, so the hint
            // search finds no group. For example, i = 10 lands at x 3.5 - 14 = -10.5 and y 30 +
            // 3.5 = 33.5.
            board[i].transform.position = new Vector3(3.5f * (i % 9) - 14, 30 + 3.5f * (i / 9));
        }
        // Four seconds gives the hint search time to run on that board before Row pulls three
        // blocks back into linking range.
        Wait(4);
        DragOver(Row(3));
        Wait(3);
        Assert.True(Score() > 0);
        NoErrors();
    }

    [Fact]
    public void DragOverThreeLinkedBlocksClearsScoresAndRefills()
    {
        StartRound();
        Block[] three = LinkedThree();
        int kind = three[0].BlockId;
        DragOver(three);
        Wait(3);
        Assert.True(Score() > 0);
        Assert.Equal(45, Board().Count);
        // characters counts cleared blocks by kind, so a chain of three adds 3 to its kind.
        Assert.Equal(3, ScoreManager.Instance.GetScoreInfo().characters[kind]);
        NoErrors();
    }

    [Fact]
    public void BacktrackingUnlinksTheLastBlock()
    {
        StartRound();
        Block[] three = LinkedThree();
        // The swipe goes back to the second block after the third, which takes the third off the
        // chain; the two blocks left clear nothing, just as a plain chain of two clears nothing.
        Drag(three.Concat(new[] { three[1] }).Select(b => (Vector2)b.transform.position).ToArray());
        Wait(3);
        Assert.Equal(0, Score());
        Assert.Equal(45, Board().Count);
        NoErrors();
    }

    [Fact]
    public void AChainOfTwoClearsNothing()
    {
        StartRound();
        DragOver(Row(2));
        Wait(3);
        Assert.Equal(0, Score());
        Assert.Equal(45, Board().Count);
        NoErrors();
    }

    [Fact]
    public void LongerChainPaysCoins()
    {
        StartRound();
        DragOver(Row(5));
        Wait(4);
        // A chain of five pays 3 coins, and the round's coin label shows the same number.
        Assert.Equal(3, ScoreManager.Instance.GetScoreInfo().coins);
        Assert.Equal("3", TextOf("CoinsText"));
        NoErrors();
    }

    [Theory]
    [InlineData(BubbleType.Time)]
    [InlineData(BubbleType.Exp)]
    [InlineData(BubbleType.Coin)]
    [InlineData(BubbleType.Score)]
    public void ChainOfSevenMakesABubbleThatClearsAroundItWithItsBonus(BubbleType type)
    {
        StartRound();
        // A chain of seven must leave exactly one bubble, because Single throws on zero or on more
        // than one.
        DragOver(Row(7));
        Wait(3);
        Block bubble = Board().Single(b => b.IsBubble);
        Vector3 at = bubble.transform.position;
        Block[] around = Board().Where(b => !b.IsBubble && !b.IsBigBlock).Take(2).ToArray();
        // Two ordinary blocks are moved 1 to the left of the bubble and 1 above it, inside the
        // 1.56 radius that is later checked as cleared.
        around[0].transform.position = at + new Vector3(-1, 0);
        around[1].transform.position = at + new Vector3(0, 1);
        int characterScores = around.Sum(b => b.GetCharacterScore());
        // The type is set after the bubble forms, so each case tests one bonus.
        bubble.BubbleType = type;
        ScoreInfo info = ScoreManager.Instance.GetScoreInfo();
        // Reading the time just after a tick means the clock still shows the same second half a
        // second later, unless the bubble added time.
        int score = info.score, coins = info.coins, time = AfterTick();

        DragOver(bubble);
        Wait(0.5f);
        Assert.Equal(type == BubbleType.Time ? time + 2 : time, int.Parse(TextOf("countDownText")));
        // info was fetched before the tap, yet its fields are expected to change, so GetScoreInfo
        // returns the manager's live object; score and coins were copied out of it beforehand.
        Assert.Equal(type == BubbleType.Exp ? 1 : 0, info.expBubbleCount);
        Assert.Equal(type == BubbleType.Coin ? coins + 10 : coins, info.coins);
        Wait(3);
        // The expected gain is 300 plus the two blocks' character scores, times 1.1, doubled for a
        // Score bubble. For example, character scores totalling 100 give (int)(400 * 1.1f) = 440,
        // or 880 with a Score bubble.
        Assert.Equal((int)((300 + characterScores) * 1.1f * (type == BubbleType.Score ? 2 : 1)), info.score - score);
        Assert.DoesNotContain(Board(), b => b.IsBubble || Vector2.Distance(b.transform.position, at) < 1.56f);
        Assert.Equal(45, Board().Count);
        NoErrors();
    }

    [Fact]
    public void ABubbleBurstingABigBlockPaysTheChainCoinsOnce()
    {
        StartRound();
        DragOver(Row(7));
        Wait(3);
        Block bubble = Board().Single(b => b.IsBubble);
        bubble.BubbleType = BubbleType.Time;
        Block[] around = Board().Where(b => !b.IsBubble && !b.IsBigBlock).Take(3).ToArray();
        for (int i = 0; i < 3; i++)
        {
            // Three blocks are placed at offsets -1, 0 and 1 just below the bubble. The third is
            // then set again with its own kind, character and leader flag and a final argument of
            // true, which makes it the big block the test name refers to.
            around[i].transform.position = bubble.transform.position + new Vector3(i - 1, -1);
        }
        around[2].SetContent(around[2].BlockId, around[2].Character, around[2].IsLeader, true);
        int coins = ScoreManager.Instance.GetScoreInfo().coins;
        DragOver(bubble);
        Wait(3);
        // Six coins in total: the chain pays once, even though a big block bursts five times.
        Assert.Equal(coins + 6, ScoreManager.Instance.GetScoreInfo().coins);
        NoErrors();
    }

    [Fact]
    public void ThirtyMeterStepsStartFeverForTenSeconds()
    {
        StartRound();
        // Picks a session character that is not the round's own kind, so UpdateNumerical steps the
        // fever meter and not the skill meter.
        int other = GameSession.CurrentSession.Characters.First(c => !ScoreManager.Instance.IsTsumBlock(c.ID)).ID;
        for (int i = 0; i < GameData.ferverTriggerCount; i++)
        {
            ScoreManager.Instance.UpdateNumerical(other)();
        }
        Wait(1);
        Assert.True(ScoreManager.Instance.GetScoreInfo().isFever);
        DragOver(LinkedThree());
        Wait(3);
        // During fever the chain's points go to the fever bonus and the score stays 0; Wait(8)
        // then passes the ten-second fever, after which the bonus has been banked.
        Assert.Equal(0, Score());
        Assert.NotEqual("0", TextOf("feverBonus"));
        Wait(8);
        Assert.False(ScoreManager.Instance.GetScoreInfo().isFever);
        Assert.True(Score() > 0);
        NoErrors();
    }

    [Fact]
    public void PauseFreezesTheClockAndOffersContinueRetryAndHome()
    {
        StartRound();
        Click("pauseBtn");
        string time = TextOf("countDownText");
        Wait(3);
        Assert.Equal(time, TextOf("countDownText"));
        Click("continueBtn");
        Wait(2);
        Assert.NotEqual(time, TextOf("countDownText"));

        GameController round = Find<GameController>();
        // Escape opens the same menu the pause button does; Retry from there starts a new round
        // with its own GameController and spends a second life.
        Key(KeyCode.Escape);
        Click("tryBtn");
        Click("startBtn");
        Wait(3);
        Assert.NotEqual(round, Find<GameController>());
        Assert.Equal(AccountRecord.InitEnergy - 2, AccountRecord.Instance.Energy);
        Assert.Equal(45, Board().Count);

        Key(KeyCode.Escape);
        Click("homeBtn");
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        // Going home from the pause menu must leave time running at normal speed.
        Assert.Equal(1, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void TimeUpShowsAndSavesTheResultsThenNewRecordAndLevelUp()
    {
        StartRound();
        Character current = CharacterCollection.Instance.CurrentCharacter;
        // Using the current character's kind gives CollectedTsumCount blocks to match.
        DragOver(Row(5, current.ID));
        // 75 seconds outlasts the round and the results that follow it.
        Wait(75);
        ScoreInfo info = ScoreManager.Instance.GetScoreInfo();
        Assert.True(info.score > 0);
        Assert.Equal(info.score.ToString("N0"), TextOf("scoreText"));
        Assert.Equal(info.coins.ToString(), TextOf("coinText"));
        Assert.Equal(info.exp.ToString(), TextOf("expText"));
        Assert.Equal(info.coins, AccountRecord.Instance.Coins);
        Assert.Equal(info.score, AccountRecord.Instance.MaxScore);
        Assert.Equal(1, AccountRecord.Instance.LevelIndex);
        Assert.Equal(info.characters[current.ID], current.CollectedTsumCount);
        Assert.NotNull(Find<NewRecordDialog>());

        // After the new-record dialog closes, the upgrade dialog for the level up appears; two
        // more closes return to the home scene, where the coin label shows the coins earned in the
        // round.
        Click("closeBtn");
        Wait(3);
        Assert.Single(Player.Objects, o => o.TryGetComponent(out UpgradeDialog _));
        Click("closeBtn");
        Click("closeBtn");
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.Equal(info.coins.ToString(), TextOf("coinText"));
        NoErrors();
    }

    [Fact]
    public void TimeUpPopsTheBubblesLeft()
    {
        StartRound();
        DragOver(Row(7));
        Wait(3);
        Assert.Single(Board(), b => b.IsBubble);
        // 3 + 72 seconds reaches time-up; the bubble still on the board is popped then and counted
        // in bubbleClearCount.
        Wait(72);
        Assert.Equal(1, ScoreManager.Instance.GetScoreInfo().bubbleClearCount);
        Assert.NotNull(Find<GameFinishDialog>());
        NoErrors();
    }
}
