/*
 * Plays the flip-card board through clicks on each card's button, checking the step and reward
 * counters, streak scoring, both ways a game ends, level rewards and special icons. StartEasy
 * opens the easy level on a fresh profile with a fixed seed; Cards lists the board's card
 * components, Flip clicks them by sibling index and Match clicks every unmatched card of one icon,
 * each click followed by 1.5 s of frames. In the easy level each click costs one of 20 steps, and
 * the n-th match of a streak pays 5 × n.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    [Fact]
    public void AWonEasyGameCashedInPaysItsRewardAndCountsTheLevel()
    {
        StartEasy();
        // Eight cards make four pairs.
        Assert.Equal(8, Cards().Length);
        Assert.Equal("20", Game.Text("PlayPanel/StepText"));

        WinAll();

        Assert.Equal("选择继续下一关或结算奖励", Game.Text("PlayPanel/OverTipObj/OverTipText"));
        // A won game offers no restart button.
        Assert.Null(Game.Find("PlayPanel/OverTipObj/OverGameRestart"));
        // Four matches cost eight steps, 20 down to 12, and pay 5 + 10 + 15 + 20 = 50.
        Assert.Equal(("12", "50"), (Game.Text("PlayPanel/StepText"), Game.Text("PlayPanel/RewardText")));
        Game.Click("PlayPanel/OverTipObj/OverReturn");
        Assert.Null(Game.Find("PlayPanel"));
        Assert.Equal(50, Game.Me.PlayerPackageIDToItem[ItemConst.diamondID].Num);
        // Cashing in pays the 50 as diamonds and counts one easy completion.
        Assert.Equal("1", Game.Text("LevelSelectPanel/EasyCompletedText"));
        Assert.Equal("0", Game.Text("LevelSelectPanel/HardCompletedText"));
    }

    [Fact]
    public void ALevelRewardIsPaidOnceAndOnlyAfterTheLevelWasCompleted()
    {
        Game.StartFresh();
        // Gives the profile one completion before the level menu opens, so the easy reward can be
        // claimed while the hard one stays unearned.
        Game.Me.AddCompletedCount(1, 1);
        Game.Click("StartPanel/PlayBtn");

        Game.Click("LevelSelectPanel/HardRewardBtn");
        Assert.Equal("需要先完成此关卡才能领取奖励", Game.Text("MessagePanel/ContentText"));
        Assert.False(Game.Me.PlayerPackageIDToItem.ContainsKey(ItemConst.HardCompletedRewardID));
        Game.Click("MessagePanel/CloseBtn");

        Game.Click("LevelSelectPanel/EasyRewardBtn");
        Assert.Equal("卷轴", Game.Text("ShowItemPanel/NameText"));
        Assert.Equal(1, Game.Me.PlayerPackageIDToItem[ItemConst.EasyCompletedRewardID].Num);
        Assert.True(Game.Me.EasyRewardGet);
        Game.Click("ShowItemPanel/CloseBtn");

        // A second claim is refused and the count stays at 1.
        Game.Click("LevelSelectPanel/EasyRewardBtn");
        Assert.Equal("已领取过此奖励，无需重复领取", Game.Text("MessagePanel/ContentText"));
        Assert.Equal(1, Game.Me.PlayerPackageIDToItem[ItemConst.EasyCompletedRewardID].Num);
        Game.Click("MessagePanel/CloseBtn");

        Game.Click("LevelSelectPanel/ReturnBtn");
        Assert.NotNull(Game.Find("StartPanel/PlayBtn"));
        Assert.Null(Game.Find("LevelSelectPanel"));
    }

    [Fact]
    public void AMismatchFlipsBothBackAndEndsTheStreak()
    {
        StartEasy();
        var icons = Cards().Select(c => c.IconID).Distinct().ToArray();
        Match(icons[0]);
        Match(icons[1]);
        // Two matches in a row pay 5 + 10.
        Assert.Equal("15", Game.Text("PlayPanel/RewardText"));

        var first = Cards().First(c => c.IconID == icons[2]);
        var second = Cards().First(c => c.IconID == icons[3]);
        // Two cards with different icons; after the frames both are clickable again, unmatched,
        // and the first rests at the rotation checked below.
        Flip(first, second);
        Assert.True(first.CouldClick && second.CouldClick);
        Assert.False(first.IsMatched || second.IsMatched);
        Assert.Equal(new Vector3(0, 0, 90), first.FlipCardTransform.localEulerAngles);

        Match(icons[2]);
        // Steps: 20 less 4 for two matches, 2 for the miss and 2 for this match. Reward: the miss
        // reset the streak, so this match adds only 5 to 15.
        Assert.Equal(("12", "20"), (Game.Text("PlayPanel/StepText"), Game.Text("PlayPanel/RewardText")));
    }

    [Fact]
    public void RunningOutOfStepsEndsTheGameAndRestartDealsANewBoard()
    {
        StartEasy();
        var icons = Cards().Select(c => c.IconID).Distinct().ToArray();
        Match(icons[0]);
        var first = Cards().First(c => c.IconID == icons[1]);
        var second = Cards().First(c => c.IconID == icons[2]);
        // One match leaves 18 steps; nine mismatched pairs spend the other 18.
        for (int i = 0; i < 9; i++)
        {
            Flip(first, second);
        }

        // A lost game offers no next-level button.
        Assert.Equal("步数用尽", Game.Text("PlayPanel/OverTipObj/OverTipText"));
        Assert.Null(Game.Find("PlayPanel/OverTipObj/NextGameBtn"));
        var old = Cards();
        Game.Click("PlayPanel/OverTipObj/OverGameRestart");

        Assert.Null(Game.Find("PlayPanel/OverTipObj"));
        Assert.Equal(8, Cards().Length);
        // Restart deals new card objects, none reused from the old board.
        Assert.Empty(Cards().Intersect(old));
        Assert.Equal(("20", "0"), (Game.Text("PlayPanel/StepText"), Game.Text("PlayPanel/RewardText")));
        Match(Cards()[0].IconID);
        Assert.Equal("5", Game.Text("PlayPanel/RewardText"));
    }

    [Fact]
    public void TheNextLevelCarriesStepsRewardAndStreakAndCashingInAddsTheLevelBonus()
    {
        StartEasy();
        WinAll();
        Game.Click("PlayPanel/OverTipObj/NextGameBtn");

        Assert.Null(Game.Find("PlayPanel/OverTipObj"));
        // Steps carry over and gain 20: 12 + 20 = 32; the reward of 50 carries too.
        Assert.Equal(("32", "50"), (Game.Text("PlayPanel/StepText"), Game.Text("PlayPanel/RewardText")));
        Match(Cards()[0].IconID);
        // The streak carries as well: this is the fifth match, paying 25.
        Assert.Equal("75", Game.Text("PlayPanel/RewardText"));
        WinAll();
        // Three more matches pay 30 + 35 + 40, taking 75 to 180.
        Assert.Equal("180", Game.Text("PlayPanel/RewardText"));

        Game.Click("PlayPanel/OverTipObj/OverReturn");
        // Cashing in after two levels pays 198 against the 180 shown, while the single level above
        // paid exactly its 50.
        Assert.Equal(198, Game.Me.PlayerPackageIDToItem[ItemConst.diamondID].Num);
        Assert.Equal("2", Game.Text("LevelSelectPanel/EasyCompletedText"));
    }

    [Fact]
    public void ScrollHintsFourUnmatchedCardsBreadAddsSixStepsAndSwordHintsItsNeighbours()
    {
        // Seed 3 fixes the layout; the save is decrypted, its chosen icons replaced by the four
        // special ones and re-encrypted, so the restarted game deals a board of only these icons.
        string file = Path.Combine(Game.StartFresh(3), "playerData.txt");
        var save = JObject.Parse(EncryptDecrypt.DecryptData(File.ReadAllText(file)));
        save["currentFlipIcons"] = new JArray(ItemConst.scrollIconID, ItemConst.hammerIconID, ItemConst.breadIconID, ItemConst.swordIconID);
        File.WriteAllText(file, EncryptDecrypt.EncryptData(save.ToString()));
        Game.Restart();
        Game.Click("StartPanel/PlayBtn");
        Game.Click("LevelSelectPanel/EasyStartBtn");
        var cards = Cards();
        // Hint icons start fully transparent; an alpha above zero marks a hinted card.
        Assert.All(cards, c => Assert.Equal(0, c.FlipTipsIconImg.color.a));

        Match(ItemConst.scrollIconID);
        var hinted = cards.Where(c => c.FlipTipsIconImg.color.a > 0).ToList();
        // The scroll hints four of the six cards still unmatched, never a matched one.
        Assert.Equal(4, hinted.Count);
        Assert.All(hinted, c => Assert.False(c.IsMatched));

        Match(ItemConst.breadIconID);
        // Two matches cost four of the 20 steps and the bread adds six: 16 + 6 = 22.
        Assert.Equal("22", Game.Text("PlayPanel/StepText"));

        Match(ItemConst.swordIconID);
        var swords = cards.Select((c, i) => (c, i)).Where(p => p.c.IconID == ItemConst.swordIconID).Select(p => p.i);
        // Treats the eight cards as rows of four: i - 4 and i + 4 are the cards above and below, i
        // - 1 and i + 1 the previous and next index, kept within 0 to 7. Exact equality means no
        // earlier hint stays visible.
        var expected = swords.SelectMany(i => new[] { i - 4, i - 1, i + 1, i + 4 }).Where(i => i >= 0 && i < 8).Distinct().OrderBy(i => i);
        Assert.Equal(expected, Enumerable.Range(0, 8).Where(i => cards[i].FlipTipsIconImg.color.a > 0));
    }

    private static void StartEasy()
    {
        Game.StartFresh(2);
        Game.Click("StartPanel/PlayBtn");
        Game.Click("LevelSelectPanel/EasyStartBtn");
    }

    private static PlayFlipCardTemplate[] Cards()
    {
        return Game.Find("PlayPanel/TemplateRoot").GetComponentsInChildren<PlayFlipCardTemplate>();
    }

    private static void Flip(params PlayFlipCardTemplate[] cards)
    {
        foreach (var card in cards)
        {
            // A numeric path segment picks a child by index, so the sibling index addresses this
            // card's row.
            Game.Click("PlayPanel/TemplateRoot/" + card.transform.GetSiblingIndex() + "/ClickBtn");
        }
    }

    private static void Match(string icon)
    {
        // Only unmatched cards of the icon are clicked, so a pair already found is never flipped
        // again.
        Flip(Cards().Where(c => c.IconID == icon && !c.IsMatched).ToArray());
    }

    private static void WinAll()
    {
        foreach (var icon in Cards().Where(c => !c.IsMatched).Select(c => c.IconID).Distinct().ToList())
        {
            Match(icon);
        }
    }
}
