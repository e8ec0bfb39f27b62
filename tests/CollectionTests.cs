/*
 * Exercises the character collection, its store chest and its level and skill upgrades through the
 * harness inherited from TestGame. Each fact first seeds ownership, tickets or coins directly
 * through the singletons. It then opens the collection from the Home scene and clicks buttons by
 * object name. Assertions check scene objects, sprite names, texts and singleton state, and after
 * FreshSingletons or Restart they check that the values still hold.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The collection, the character store with its chest, and the level and skill upgrades, opened
/// from the home screen's collection button.
/// </summary>
public class CollectionTests : TestGame
{
    /// <summary>
    /// Read through Instance on every use, so when FreshSingletons gives a new instance the tests
    /// reach that one and not a held reference.
    /// </summary>
    static CharacterCollection Collection { get { return CharacterCollection.Instance; } }

    /// <summary>Starts the game anew on the saved state, then opens the collection from the home screen.</summary>
    static void OpenCollection()
    {
        FreshSingletons();
        Load("Home");
        Click("collectionBtn");
    }

    /// <summary>Owns the character and fills its skill boxes up to the top skill level.</summary>
    static void OwnWithMaxSkill(int id)
    {
        // The first OpenBox is what grants ownership, so the body runs once before
        // GetCollectedCharacter is asked for the character.
        do
        {
            Collection.OpenBox(id);
        }
        while (!Collection.GetCollectedCharacter(id).IsMaxSkillLevel);
    }

    static Transform Child(Transform parent, string name)
    {
        // First throws when no direct child has that name, which fails the test at that point.
        return parent.Cast<Transform>().First(t => t.name == name);
    }

    static string SpriteOf(Transform t)
    {
        return t.GetComponent<Image>().sprite.name;
    }

    /// <summary>Buys the store's normal chest with what the confirm dialog asks, and taps the chest open.</summary>
    static void BuyNormalChest()
    {
        Click("normalChest");
        Click("okBtn");
        Click("tapTopOpenButton");
        Wait(7);
    }

    [Fact]
    public void CollectionListsOwnedFirstSixAPageTurnedByDrag()
    {
        // Owned characters 5 and 9 are expected first, then the unowned ones in id order as
        // shapes, six to a page.
        Collection.OpenBox(5);
        Collection.OpenBox(9);
        OpenCollection();

        Transform firstPage = Named("content").transform.GetChild(0);
        Assert.Equal(new[] { "tsum_5", "tsum_9", "tsum_1_shape", "tsum_2_shape", "tsum_3_shape", "tsum_4_shape" },
            firstPage.Cast<Transform>().Select(cell => SpriteOf(Child(cell, "tsumImg"))));

        TsumCollection collection = Find<TsumCollection>();
        // The swipe goes from x 200 to -100; the test expects it to land on the middle page of
        // three.
        collection.OnBeginDrag(new PointerEventData { position = new Vector2(200, 0) });
        collection.OnDrag(new PointerEventData { position = new Vector2(0, 0), delta = new Vector2(-200, 0) });
        collection.OnEndDrag(new PointerEventData { position = new Vector2(-100, 0), delta = new Vector2(-100, 0) });
        Wait(1);

        Assert.Equal(new[] { "dot", "dotSelected", "dot" }, Player.Objects.Where(o => o.name == "dot(Clone)").Select(o => SpriteOf(o.transform)));
        // Pages sit 740 apart, so page n puts the content at -740·n; page 1 gives -740.
        Assert.Equal(-740, Named("content").GetComponent<RectTransform>().anchoredPosition.x);
        Transform lastPage = Named("content").transform.GetChild(2);
        // Six, six and three cells make 15 characters, so only three frames on the last page are
        // active.
        Assert.Equal(3, lastPage.Cast<Transform>().Count(cell => Child(cell, "frameBg").gameObject.activeInHierarchy));
        NoErrors();
    }

    [Fact]
    public void SelectingAnOwnedCharacterMakesItCurrent()
    {
        Collection.OpenBox(1);
        Collection.OpenBox(4);
        Collection.OpenBox(9);
        OpenCollection();

        // After the first click's tweens are killed, two more clicks must leave exactly one live
        // tween, as KillAll's count shows.
        Click("selectBtn");
        DOTween.KillAll();
        Click("selectBtn");
        Click("selectBtn");
        Assert.Equal(1, DOTween.KillAll());
        Key(KeyCode.Space);
        Assert.Equal(0, Collection.GetCollectedCharacter(4).CollectedTsumCount);
        Click("backBtn");

        // The expected current character is 9, and it must also survive FreshSingletons.
        Assert.Equal(9, Collection.CurrentCharacter.ID);
        Assert.Equal("tsum_9", SpriteOf(Named("tsumImg").transform));
        FreshSingletons();
        Assert.Equal(9, CharacterCollection.Instance.CurrentCharacter.ID);
        Assert.True(ScoreManager.Instance.IsTsumBlock(9));
        NoErrors();
    }

    [Fact]
    public void CollectionOpenedOnTheSecondPageTurnsCollectsAndLevelsUp()
    {
        // Owning 1 to 7 with 7 current puts the current cell at index 6, on page 1, the second
        // page.
        for (int id = 1; id <= 7; id++)
        {
            Collection.OpenBox(id);
        }
        Collection.SetCurrentCharacter(7);
        TicketManager.Instance.GetCharacterLevelTicket(1);
        OpenCollection();

        Click("upBtn");
        // upBtn turns to page 2: 2 · -740 = -1480.
        Assert.Equal(-1480, Named("content").GetComponent<RectTransform>().anchoredPosition.x);
        Assert.Equal(new[] { "dot", "dot", "dotSelected" }, Player.Objects.Where(o => o.name == "dot(Clone)").Select(o => SpriteOf(o.transform)));

        // The open collection must follow this box: owned 1–7 and 13 take eight cells, and unowned
        // 8, 9, 10, 11, 12, 14, 15 follow, so cells 12 to 14 show 12, 14 and 15.
        Collection.OpenBox(13);
        Transform lastPage = Named("content").transform.GetChild(2);
        Assert.Equal(new[] { "tsum_12_shape", "tsum_14_shape", "tsum_15_shape" },
            lastPage.Cast<Transform>().Where(cell => Child(cell, "frameBg").gameObject.activeInHierarchy).Select(cell => SpriteOf(Child(cell, "tsumImg"))));

        Click("levelAddBtn");
        Assert.Equal("1/10", TextOf("levelCount"));
        Click("useTicketBtn");
        NoErrors();
    }

    [Fact]
    public void ChestBoughtWithCoinsGrantsTheDrawnCharacter()
    {
        for (int id = 1; id <= 14; id++)
        {
            // Ids 1 to 14 at top skill leave 15 as the only one below it.
            OwnWithMaxSkill(id);
        }
        AccountRecord.Instance.AddCoins(12000);
        OpenCollection();
        Click("shopBtn");

        BuyNormalChest();
        Click("okButton");

        Assert.True(Collection.IsCharacterCollected(15));
        // 12000 less the chest's price leaves 2000, so the chest costs 10000 coins.
        Assert.Equal(2000, AccountRecord.Instance.Coins);
        Assert.Null(Find<OpenChestDialog>());
        NoErrors();
    }

    [Fact]
    public void ChestFromTicketAddsABoxToTheOwnedCharacter()
    {
        for (int id = 1; id <= 15; id++)
        {
            if (id != 7)
            {
                OwnWithMaxSkill(id);
            }
        }
        // Two boxes here plus one from the chest are expected to give skill level 2 with the box
        // count back at 0.
        Collection.OpenBox(7);
        Collection.OpenBox(7);
        TicketManager.Instance.GetNormalChestTicket(1);
        OpenCollection();
        Click("shopBtn");

        BuyNormalChest();

        Character drawn = Collection.GetCollectedCharacter(7);
        Assert.Equal(2, drawn.SkillLevel);
        Assert.Equal(0, drawn.CollectedBoxCount);
        Assert.Equal(0, TicketManager.Instance.NormalChestTicket);
        Assert.Equal(0, AccountRecord.Instance.Coins);

        Click("okButton");
        // The second chest has no ticket, so it is paid with exactly 10000 coins, again leaving 0.
        AccountRecord.Instance.AddCoins(10000);
        BuyNormalChest();
        Assert.Equal(1, drawn.CollectedBoxCount);
        Assert.Equal(0, TicketManager.Instance.NormalChestTicket);
        Assert.Equal(0, AccountRecord.Instance.Coins);
        NoErrors();
    }

    [Fact]
    public void LevelTicketAddsTsumsAndSkillTicketRaisesSkill()
    {
        Collection.OpenBox(1);
        Collection.OpenBox(1);
        TicketManager.Instance.GetCharacterLevelTicket(1);
        TicketManager.Instance.GetCharacterSkillTicket(1);
        OpenCollection();

        Click("levelAddBtn");
        Click("useTicketBtn");
        Click("okBtn");
        Click("skillAddBtn");
        Click("useTicketBtn");
        Restart();

        Character character = Collection.CurrentCharacter;
        Assert.Equal(6, character.Level);
        // Five level-ups costing 80, 280, 480, 680 and 880 (2400 in all) are taken from the 3000
        // tsums the ticket adds, leaving 600 at level 6.
        Assert.Equal(3000 - 80 - 280 - 480 - 680 - 880, character.CollectedTsumCount);
        Assert.Equal(2, character.SkillLevel);
        Assert.Equal(0, TicketManager.Instance.CharacterLevelTicket);
        Assert.Equal(0, TicketManager.Instance.CharacterSkillTicket);
        NoErrors();
    }

    [Fact]
    public void RaisingTheLevelCapCostsTheStageCoins()
    {
        Collection.OpenBox(1);
        Collection.CollectTsums(new Dictionary<int, int> { { 1, 100000 } });
        AccountRecord.Instance.AddCoins(6000);
        OpenCollection();

        Click("unlockBtn");
        Click("okBtn");
        Restart();

        Assert.Equal(10, Collection.CurrentCharacter.Level);
        Assert.Equal(0, Collection.CurrentCharacter.CollectedTsumCount);
        // Raising the cap from level 9 to 10 costs 5000 of the 6000 coins and uses up the
        // collected tsums.
        Assert.Equal(1000, AccountRecord.Instance.Coins);
        NoErrors();
    }

    [Fact]
    public void TicketsAreRefusedWithoutATicketOrAtTheTop()
    {
        Collection.OpenBox(1);
        OpenCollection();

        Click("levelAddBtn");
        // Without a level ticket the dialog shows a message instead of the use button.
        Assert.Null(Named("useTicketBtn"));
        Assert.Equal("No Level Tickets left", TextOf("noTicketMsgText1"));
        Click("okBtn");

        Collection.CollectTsums(new Dictionary<int, int> { { 1, 100000 } });
        OwnWithMaxSkill(1);
        TicketManager.Instance.GetCharacterLevelTicket(1);
        TicketManager.Instance.GetCharacterSkillTicket(1);
        Click("levelAddBtn");
        Assert.Null(Named("useTicketBtn"));
        Assert.Equal("Level is max", TextOf("maxText1"));
        Click("okBtn");
        Click("skillAddBtn");
        Assert.Null(Named("useTicketBtn"));
        Assert.Equal("Skill is max", TextOf("maxText1"));

        // Both refusals leave the level at its cap of 9 and both tickets unspent.
        Assert.Equal(9, Collection.CurrentCharacter.Level);
        Assert.Equal(1, TicketManager.Instance.CharacterLevelTicket);
        Assert.Equal(1, TicketManager.Instance.CharacterSkillTicket);
        NoErrors();
    }

    [Fact]
    public void CoinsShortOpenTheCoinsShop()
    {
        Collection.OpenBox(1);
        Collection.CollectTsums(new Dictionary<int, int> { { 1, 100000 } });
        AccountRecord.Instance.AddCoins(4000);
        OpenCollection();

        Click("shopBtn");
        Click("normalChest");
        Click("okBtn");
        // 4000 coins are short of the chest's 10000, so the coins shop opens instead of the chest
        // dialog.
        Assert.Single(Player.Objects, o => o.TryGetComponent(out CoinsDialog _));
        Assert.Null(Find<OpenChestDialog>());

        Click("unlockBtn");
        Click("okBtn");
        // The unlock's 5000 is short as well, so a second coins dialog opens while the first is
        // still there, and no coins are spent.
        Assert.Equal(2, Player.Objects.Count(o => o.TryGetComponent(out CoinsDialog _)));

        Assert.Equal(4000, AccountRecord.Instance.Coins);
        Assert.Single(Collection.CollectedCharacters);
        Assert.Equal(9, Collection.CurrentCharacter.Level);
        NoErrors();
    }
}
