/*
 * Starts the tutorial from Home and plays it through drags over real Block objects, checking that
 * the stored Guide_step advances 3, 4, 5 as the bubble, skill and gift steps finish and that the
 * pointing hand sits on the target. Board returns the blocks still in play sorted left to right;
 * DragOver drags through their positions and waits for them to clear and refill; Heap builds a
 * chain by always stepping to the nearest unused block. The second test drags a chain other than
 * the one shown and expects nothing on the board to change.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The tutorial round a new player gets from the home screen's first Play, played through the
/// Guide scene's blocks, hand and buttons.
/// </summary>
public class GuideTests : TestGame
{
    static List<Block> Board()
    {
        // Blocks that are inactive or already exploding are left out, so a board read right after
        // a drag sees only the blocks still playable.
        return Player.Objects.Where(o => o.activeInHierarchy).Select(o => o.TryGetComponent(out Block b) ? b : null)
            .Where(b => b != null && !b.IsExplode).OrderBy(b => b.transform.position.x).ToList();
    }

    static void DragOver(IEnumerable<Block> blocks)
    {
        Drag(blocks.Select(b => (Vector2)b.transform.position).ToArray());
        // The 4 s wait lets the chain clear and the new blocks settle before the next Board read.
        Wait(4);
    }

    /// <summary>Home on a fresh data folder, Play, and the three blocks of step 0 after ready-go.</summary>
    static void StartGuide()
    {
        Load("Home");
        Wait(1);
        Click("playBtn");
        Wait(2);
        Assert.Equal("Guide", SceneManager.GetActiveScene().name);
        // Step 0 of the tutorial is expected to deal exactly three blocks.
        Assert.Equal(3, Board().Count);
    }

    /// <summary>A chain walked from block to nearest block, as a finger over a heap would go.</summary>
    static List<Block> Heap()
    {
        // Bubbles are excluded from the chain, and the walk starts from the leftmost remaining
        // block.
        List<Block> rest = Board().Where(b => !b.IsBubble).ToList(), path = new List<Block> { rest[0] };
        rest.RemoveAt(0);
        Block next;
        // The chain is capped at 8 blocks and stops early when no blocks are left.
        while (path.Count < 8 && (next = rest.OrderBy(b => Vector2.Distance(b.transform.position, path.Last().transform.position)).FirstOrDefault()) != null)
        {
            path.Add(next);
            rest.Remove(next);
        }
        return path;
    }

    [Fact]
    public void PlayRunsTheTutorialToTheGiftOnce()
    {
        StartGuide();
        int coins = AccountRecord.Instance.Coins, gems = AccountRecord.Instance.Diamonds, hearts = AccountRecord.Instance.Energy;
        Click("pauseBtn");
        Assert.Equal(0, Time.timeScale);
        Click("continueBtn");
        Assert.Equal(1, Time.timeScale);

        Assert.NotNull(Find<GuideHandSwipe>());
        DragOver(Board());
        // Clearing the three step-0 blocks deals the seven blocks of the next step.
        Assert.Equal(7, Board().Count);
        DragOver(Board());
        Block bubble = Board().Single(b => b.IsBubble);
        Assert.Equal(bubble.transform.position, Find<GuideHandSwipe>().transform.position);
        DragOver(new[] { bubble });
        Assert.Equal(3, KVStorage.GetInt("Guide_step"));
        // The skill button appears only after enough chains have been cleared, so up to ten heap
        // chains are dragged before the test fails on a missing button.
        for (int i = 0; i < 10 && Named("skillBtn") == null; i++)
        {
            DragOver(Heap());
        }
        Assert.Equal(Named("skillBtn").transform.position, Find<GuideHandSwipe>().transform.position);
        Click("skillBtn");
        Wait(5);
        Assert.Equal(4, KVStorage.GetInt("Guide_step"));

        Click("okBtn");
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.Equal(5, KVStorage.GetInt("Guide_step"));
        Click("claimBtn");
        Wait(5);
        // The tutorial gift is 2000 coins, 20 diamonds and 20 lives on top of the amounts held
        // before the round.
        Assert.Equal(coins + 2000, AccountRecord.Instance.Coins);
        Assert.Equal(gems + 20, AccountRecord.Instance.Diamonds);
        Assert.Equal(hearts + 20, AccountRecord.Instance.Energy);
        Load("Home");
        Wait(2);
        // Once claimed, the gift dialog does not come back on a later Home load.
        Assert.Null(Find<GuideGiftDialog>());
        NoErrors();
    }

    [Fact]
    public void AChainOtherThanTheOneShownIsRefused()
    {
        StartGuide();
        DragOver(Board());
        List<Block> row = Board();
        DragOver(row.Take(3));
        // The link counter is only required to be between 3 and 6, because the refused drag may be
        // partly counted on screen.
        Assert.InRange(int.Parse(TextOf("linkCount")), 3, 6);
        Assert.Equal(row, Board());
        Assert.DoesNotContain(row, b => b.IsBubble);
        // The three blocks of the allowed step-0 chain are counted for that character. The refused
        // chain adds none, and the board, with no bubble, stays as it was.
        Assert.Equal(3, ScoreManager.Instance.GetScoreInfo().characters[row[0].BlockId]);
        NoErrors();
    }
}
