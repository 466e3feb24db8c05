/*
 * Covers the gacha panel: the diamond price of a one-draw and a ten-draw, the timed effect shown
 * before the prize panel, refusal when diamonds are short, and the weighted choice of prizes.
 * OpenGacha starts a fresh profile with a set diamond count, opens the panel and returns a
 * Holdings snapshot; Gained compares the package with that snapshot to list what was won.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GachaTests
{
    [Fact]
    public void OneDrawPaysTwoHundredShowsTheEffectThenThePrize()
    {
        var before = OpenGacha(2000);
        Assert.Equal("2000", Game.Text("GachaPanel/DiamondNum"));

        // Executes the click without Game.Click's 1.5 s of frames, so the effect can be timed in
        // steps.
        Assert.Null(UnityPlayer.Execute(new[] { "click", "GachaPanel/OneDrawBtn" }));
        string prize = Gained(before).Single();
        // One draw costs 200: 2000 becomes 1800.
        Assert.Equal("1800", Game.Text("GachaPanel/DiamondNum"));
        UnityPlayer.Run(0.1f);
        var particle = Game.Find("GachaPanel/EffectRoot/0/Particle").GetComponent<ParticleSystemRenderer>();
        // The effect's particles sort one above the Normal canvas.
        Assert.Equal(Game.Find("Normal").GetComponent<Canvas>().sortingOrder + 1, particle.sortingOrder);
        UnityPlayer.Run(0.35f);
        // At 0.45 s the prize panel is not open yet; by 0.6 s the particle object is gone and the
        // prize panel names the prize.
        Assert.Null(Game.Find("ShowItemPanel"));
        UnityPlayer.Run(0.15f);
        // Unity's overloaded == reports a destroyed object as null, so this confirms the particle
        // object was destroyed.
        Assert.True(particle == null);
        Assert.Equal(ConfigManager.Instance.ItemConfigDataDict[prize].Name, Game.Text("ShowItemPanel/NameText"));

        Game.Restart();
        // After Restart both the spend and the prize are read back from the saved profile.
        Assert.Equal(1800, Game.Me.PlayerPackageIDToItem[ItemConst.diamondID].Num);
        Assert.Equal(new[] { prize }, Gained(before));
    }

    [Fact]
    public void TenDrawPaysEighteenHundredAndShowsTenPrizesClosedOneByOne()
    {
        var before = OpenGacha(1800);

        Game.Click("GachaPanel/TenDrawBtn");
        // Five seconds of frames lets all ten prize panels open before they are counted.
        UnityPlayer.Run(5);

        var prizes = Gained(before);
        Assert.Equal(10, prizes.Count);
        // Ten draws cost 1800, emptying the 1800 given.
        Assert.Equal("0", Game.Text("GachaPanel/DiamondNum"));
        Assert.Equal(prizes.Select(id => ConfigManager.Instance.ItemConfigDataDict[id].Name).OrderBy(n => n),
            Object.FindObjectsOfType<ShowItemPanel>().Select(p => p.NameText.text).OrderBy(n => n));
        // Each close click removes exactly one prize panel, counting down from ten to zero.
        for (int i = 9; i >= 0; i--)
        {
            Game.Click("ShowItemPanel/CloseBtn");
            Assert.Equal(i, Object.FindObjectsOfType<ShowItemPanel>().Length);
        }
        Game.Click("GachaPanel/ReturnBtn");
        Assert.Null(Game.Find("GachaPanel"));
        Assert.NotNull(Game.Find("StartPanel/GachaBtn"));
    }

    [Theory]
    [InlineData("OneDrawBtn", 199)]
    [InlineData("TenDrawBtn", 1799)]
    public void ADrawShortOfDiamondsShowsTheMessageAndChangesNothing(string button, int diamonds)
    {
        var before = OpenGacha(diamonds);

        Game.Click("GachaPanel/" + button);

        Assert.Equal("钻石不足", Game.Text("MessagePanel/ContentText"));
        Assert.Equal(diamonds.ToString(), Game.Text("GachaPanel/DiamondNum"));
        Assert.Equal(before, Holdings());
        Assert.Null(Game.Find("ShowItemPanel"));
        Assert.Null(Game.Find("GachaShowEffect(Clone)"));
    }

    [Fact]
    public void EachPrizeIsDrawnInProportionToItsWeightAndWeightZeroNever()
    {
        // Copies the shipped tables into a temporary folder so that only the gacha table is
        // replaced for this test.
        string tables = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "FlipCardTests", System.Guid.NewGuid().ToString())).FullName;
        foreach (string file in Directory.GetFiles(Path.Combine(Application.dataPath, "StreamingAssets")))
        {
            File.Copy(file, Path.Combine(tables, Path.GetFileName(file)));
        }
        // The third field is each row's weight: 20001 has 3, 40002 has 1 and the rest 0, so 20001
        // should make up 3/4 of the draws.
        File.WriteAllText(Path.Combine(tables, "Gacha.txt.TD"), EncryptDecrypt.EncryptData(
            "1,20002,0,GachaShowEffect\n2,20001,3,GachaShowEffect\n3,40006,0,GachaShowEffect\n4,40002,1,GachaShowEffect\n5,40010,0,GachaShowEffect"));
        Game.StartFresh(streamingAssets: tables);

        // 400 ten-draws give 4000 prizes, taken straight from the manager's draw method.
        var draws = Enumerable.Range(0, 400).SelectMany(i => GachaManager.Instance.GetTenDrawResult()).Select(p => p.ItemID).ToList();

        Assert.Equal(new[] { "20001", "40002" }, draws.Distinct().OrderBy(id => id));
        // 3/4 is 0.75; the range allows for sampling spread across the 4000 draws.
        Assert.InRange(draws.Count(id => id == "20001") / 4000f, 0.72f, 0.78f);
    }

    private static Dictionary<string, int> OpenGacha(int diamonds)
    {
        Game.StartFresh();
        Game.Me.AddItem(ItemConst.diamondID, diamonds);
        Game.Click("StartPanel/GachaBtn");
        Assert.Null(Game.Find("StartPanel"));
        return Holdings();
    }

    private static Dictionary<string, int> Holdings()
    {
        return Game.Me.PlayerPackageIDToItem.Values.ToDictionary(item => item.ID, item => item.Num);
    }

    /// <summary>
    /// Each non-diamond item gained since before, once per count.
    /// </summary>
    private static List<string> Gained(Dictionary<string, int> before)
    {
        // Diamonds are left out; each item id is repeated once per unit gained since the snapshot,
        // with items absent before counted from zero.
        return Game.Me.PlayerPackageIDToItem.Values.Where(item => item.ID != ItemConst.diamondID)
            .SelectMany(item => Enumerable.Repeat(item.ID, item.Num - before.GetValueOrDefault(item.ID))).ToList();
    }
}
