/*
 * Fills a character's skill meter inside a real round, then taps the skill button and measures the
 * result against blocks counted beforehand. FullMeter clears chains of the character's own blocks
 * and then steps the meter directly. Within and Bursts predict which blocks a circle takes and how
 * many clears they add, and Cleared sums the per-kind and key clear counts that each test compares
 * before and after Fire. Fire waits five seconds and then requires an empty meter and time running
 * at normal speed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each skill family fired from a meter filled by chains of the character's own blocks, with the
/// skill button, in a round; and the final skill roulette at time-up.
/// </summary>
public class SkillTests : TestGame
{
    /// <summary>
    /// A round with that character, its own blocks cleared in chains of up to six (no bubbles) while
    /// it has three, the rest of the meter stepped as a landing own block steps it.
    /// </summary>
    static void FullMeter(int id)
    {
        Load("Home");
        KVStorage.SetInt("Guide_step", 5);
        CharacterCollection.Instance.OpenBox(id);
        CharacterCollection.Instance.SetCurrentCharacter(id);
        ScoreManager.Instance.SetCurrentCharacter(id);
        Wait(1);
        Click("playBtn");
        Click("startBtn");
        Wait(3);
        // At most eight chains are made, and the loop stops early once fewer than three small own
        // blocks remain.
        for (int n = 0; n < 8 && !Info().IsSkillFull; n++)
        {
            // At most six are taken, so the chain stays below the seven that makes a bubble.
            Block[] row = Board().Where(b => b.BlockId == id && !b.IsBigBlock).Take(6).ToArray();
            if (row.Length < 3)
            {
                break;
            }
            for (int i = 0; i < row.Length; i++)
            {
                // Six blocks land from x -4.8 to 3.2 at y 22, 1.6 apart, the same layout
                // RoundTests' Row uses.
                row[i].transform.position = new Vector3(1.6f * i - 4.8f, 22);
            }
            Drag(row.Select(b => (Vector2)b.transform.position).ToArray());
            Wait(3);
        }
        // Whatever the chains left unfilled is stepped one call at a time until the meter is full.
        while (!Info().IsSkillFull)
        {
            ScoreManager.Instance.UpdateNumerical(id)();
        }
    }

    static ScoreInfo Info()
    {
        return ScoreManager.Instance.GetScoreInfo();
    }

    static List<Block> Board()
    {
        return Player.Objects.Where(o => o.activeInHierarchy).Select(o => o.TryGetComponent(out Block b) ? b : null)
            .Where(b => b != null && !b.IsExplode).ToList();
    }

    static int Cleared()
    {
        return Info().characters.Values.Sum() + Info().keyClearCount;
    }

    /// <summary>The blocks a skill circle takes: touching it, and centred within its radius plus 0.73 (1.314 big).</summary>
    static List<Block> Within(Vector2 at, float radius)
    {
        // A block's reach is the circle radius plus its collider radius, capped at 0.73, or 1.314
        // for big blocks. For example, a small block with a collider of 0.8 at 1.7 from a radius-1
        // circle is taken, because 1.7 < 1 + 0.73.
        return Board().Where(b => !b.IsBubble && Vector2.Distance(b.transform.position, at)
            < radius + Mathf.Min(b.GetComponent<CircleCollider2D>().radius, b.IsBigBlock ? 1.314f : 0.73f)).ToList();
    }

    /// <summary>What clearing these adds to the results: a big block bursts five times.</summary>
    static int Bursts(IEnumerable<Block> blocks)
    {
        // For example, two small blocks and one big block add 2 + 5 = 7.
        return blocks.Sum(b => b.IsBigBlock ? 5 : 1);
    }

    /// <summary>Taps the skill button and lets the skill and its explosions play out.</summary>
    static void Fire()
    {
        Click("tusmSkillBtn");
        Wait(5);
        Assert.False(Info().IsSkillFull);
        Assert.Equal(1, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void AlienClearsItsThreeScanAreas()
    {
        FullMeter(1);
        // Three scan centres with radius 1; Distinct counts a block lying in two areas only once.
        int area = Bursts(new[] { new Vector2(-2, 10), new Vector2(2, 13.5f), new Vector2(-1.5f, 17) }.SelectMany(p => Within(p, 1)).Distinct());
        int score = Info().score, cleared = Cleared();
        Fire();
        Assert.Equal(area, Cleared() - cleared);
        Assert.True(Info().score > score);
    }

    [Fact]
    public void BooClearsARowBand()
    {
        FullMeter(4);
        // The band is y 13.5 ± 0.75, widened by each block's collider radius.
        int band = Bursts(Board().Where(b => !b.IsBubble && Mathf.Abs(b.transform.position.y - 13.5f) < 0.75f + b.GetComponent<CircleCollider2D>().radius));
        int score = Info().score, cleared = Cleared();
        Fire();
        Assert.Equal(band, Cleared() - cleared);
        Assert.True(Info().score > score);
    }

    [Fact]
    public void DogTurnsTheBlocksOfItsGrowingCirclesIntoDogs()
    {
        FullMeter(6);
        // Only blocks of other positive kinds that are not big and lie within radius 2 of (0,
        // 13.5); the score stays unchanged because turning blocks clears nothing.
        var area = Within(new Vector2(0, 13.5f), 2).Where(b => b.BlockId > 0 && b.BlockId != 6 && !b.IsBigBlock).ToList();
        int score = Info().score;
        Fire();
        Assert.NotEmpty(area);
        Assert.All(area, b => Assert.Equal(6, b.BlockId));
        Assert.Equal(score, Info().score);
    }

    [Fact]
    public void PigMakesThreeCoinBubbles()
    {
        FullMeter(12);
        Fire();
        List<Block> coins = Board().Where(b => b.IsBubble && b.BubbleType == BubbleType.Coin).ToList();
        Assert.Equal(3, coins.Count);
        int score = Info().score, coinCount = Info().coins;
        Block[] two = Board().Where(b => !b.IsBubble && !b.IsBigBlock).Take(2).ToArray();
        // A coin bubble is moved to (0, 22) with two blocks 1 to its right and 1 above it, so
        // tapping it bursts them too and pays 10 coins.
        coins[0].transform.position = new Vector3(0, 22);
        two[0].transform.position = new Vector3(1, 22);
        two[1].transform.position = new Vector3(0, 23);
        Drag(coins[0].transform.position);
        Wait(3);
        Assert.Equal(coinCount + 10, Info().coins);
        Assert.True(Info().score > score);
    }

    [Fact]
    public void MummyWrapsTwoOrThreeAreasIntoBigMummies()
    {
        FullMeter(11);
        // Big mummies are counted beforehand, so the range applies only to new ones.
        int score = Info().score, mummies = Board().Count(b => b.IsBigBlock && b.BlockId == 11);
        Fire();
        Assert.InRange(Board().Count(b => b.IsBigBlock && b.BlockId == 11) - mummies, 2, 3);
        Assert.True(Info().score > score);
    }

    [Fact]
    public void DolleysThreeGhostsClearAroundThem()
    {
        FullMeter(7);
        int area = Bursts(new[] { new Vector2(-2, 10), new Vector2(2, 13.5f), new Vector2(-1.5f, 17) }.SelectMany(p => Within(p, 3)).Distinct());
        int score = Info().score, cleared = Cleared();
        Fire();
        // At least the blocks within radius 3 of the three ghost spots are cleared; the ghosts may
        // take more, and the score is checked 12 seconds later.
        Assert.True(Cleared() - cleared >= area);
        Wait(12);
        Assert.True(Info().score > score);
    }

    [Fact]
    public void AFullMeterAtTimeUpClearsEveryBlockOfTheRouletteCharacter()
    {
        FullMeter(1);
        var before = new Dictionary<int, int>(Info().characters);
        var kinds = Board().GroupBy(b => b.BlockId).ToDictionary(g => g.Key, g => Bursts(g));
        int score = Info().score;
        Wait(75);
        // The picked character id is the roulette sprite's name after its first five characters.
        int picked = int.Parse(Named("microcosm_2").GetComponent<Image>().sprite.name.Substring(5));
        int cleared = kinds.GetValueOrDefault(picked);
        // Only the picked kind grows, by the burst total counted before time-up; every other kind
        // grows by 0.
        Assert.All(Info().characters, p => Assert.Equal(p.Key == picked ? cleared : 0, p.Value - before.GetValueOrDefault(p.Key)));
        // The score rises only if the picked kind had blocks on the board.
        Assert.Equal(cleared > 0, Info().score > score);
        Assert.NotNull(Find<GameFinishDialog>());
        NoErrors();
    }
}
