/*
 * Drives the flip-settings panel through clicks and checks both what it stores on the player and
 * what the next board is dealt. Card backs are rows under one root and icons are rows inside
 * groups under another; Selected and Locked report which rows show an active select or lock flag.
 * NextBoard opens a play panel directly, after Game.Restart has reloaded the saved profile, to see
 * which back and icons a fresh board uses.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FlipSettingTests
{
    /// <summary>
    /// Each child of this root is one card-back row, addressed by its index in a path.
    /// </summary>
    private const string Cards = "FlipSettingPanel/FlipCardRoot";
    /// <summary>
    /// Each child here is one icon group, whose own children are that group's icon rows; group 8
    /// starts with nothing selected.
    /// </summary>
    private const string Icons = "FlipSettingPanel/FlipIconRoot";

    [Fact]
    public void AnOwnedCardBackChosenInTheSettingsBacksTheNextBoardAfterARestart()
    {
        Game.StartFresh();
        Game.Me.AddItem("30002", 1);
        Game.Click("StartPanel/SettingBtn");
        Assert.Equal(new[] { 0 }, Selected(Cards));
        // A fresh profile selects row 0 and locks rows 2 and 3; row 1 is open only because 30002
        // was just added.
        Assert.Equal(new[] { 2, 3 }, Locked(Cards));

        Game.Click(Cards + "/1/SelectBtn");

        Assert.Equal("30002", Game.Me.CurrentFlipCard);
        Assert.Equal(new[] { 1 }, Selected(Cards));
        Game.Click("FlipSettingPanel/CloseBtn");
        Assert.Null(Game.Find("FlipSettingPanel"));
        Assert.NotNull(Game.Find("StartPanel/SettingBtn"));
        // Restart rebuilds the scene on the same profile folder, so the checks after it read the
        // choice back from storage.
        Game.Restart();
        Assert.Equal("30002", Game.Me.CurrentFlipCard);
        Assert.All(NextBoard(8), card => Assert.Equal("30002", card.FlipCardImg.sprite.name));
    }

    [Fact]
    public void OwnedIconsChosenInTheSettingsReplaceTheirGroupsIconOrJoinAndFillTheNextBoard()
    {
        Game.StartFresh();
        Game.Me.AddItem("40002", 1);
        Game.Me.AddItem("40031", 1);
        Game.Click("StartPanel/SettingBtn");
        Assert.Equal(9, Game.Find(Icons).transform.childCount);
        Assert.All(Enumerable.Range(0, 8), group => Assert.Equal(new[] { 0 }, Selected(Icons + "/" + group)));
        Assert.Empty(Selected(Icons + "/8"));
        Assert.Equal(new[] { 1, 2, 3 }, Locked(Icons + "/8"));

        // Row 1 of group 0 replaces that group's icon, and row 0 of group 8 adds a ninth, giving
        // the nine-entry list below.
        Game.Click(Icons + "/0/1/SelectBtn");
        Game.Click(Icons + "/8/0/SelectBtn");

        var chosen = new[] { "40002", "40005", "40009", "40012", "40016", "40020", "40024", "40027", "40031" };
        Assert.Equal(chosen, Game.Me.CurrentFlipIcons);
        Assert.Equal(new[] { 1 }, Selected(Icons + "/0"));
        Assert.Equal(new[] { 0 }, Selected(Icons + "/8"));
        // The default list still starts with 40001, so choosing 40002 changed only the player's
        // copy.
        Assert.Equal("40001", ItemConst.defaultFlipIcons[0]);
        Game.Restart();
        Assert.Equal(chosen, Game.Me.CurrentFlipIcons);
        // A board of nine pairs must use exactly the nine chosen icons.
        Assert.Equal(chosen.OrderBy(id => id), NextBoard(9).Select(card => card.IconID).Distinct().OrderBy(id => id));
    }

    [Fact]
    public void LockedChoicesAndReselectingTheCurrentIconLeaveTheChoiceAsItWas()
    {
        Game.StartFresh();
        Game.Me.AddItem("40002", 1);
        Game.Click("StartPanel/SettingBtn");
        var icons = ItemConst.defaultFlipIcons.ToList();

        // Card row 2 and icon row 2 of group 0 are locked, 40031 was never added for group 8, and
        // 40003 is not owned, so none of these five attempts may change anything.
        Game.Click(Cards + "/2/SelectBtn");
        Game.Click(Icons + "/0/2/SelectBtn");
        Game.Click(Icons + "/8/0/SelectBtn");
        Game.Click(Icons + "/8/0/SelectBtn");
        Game.Me.SetCurrentSelectFlipIcon("40001", "40003");

        Assert.Equal("30001", Game.Me.CurrentFlipCard);
        Assert.Equal(new[] { 0 }, Selected(Cards));
        Assert.Equal(icons, Game.Me.CurrentFlipIcons);
        Assert.Equal(new[] { 0 }, Selected(Icons + "/0"));
        Assert.Empty(Selected(Icons + "/8"));

        Game.Click(Icons + "/0/1/SelectBtn");
        // The second click reselects the current icon and must keep the single change made by the
        // first.
        Game.Click(Icons + "/0/1/SelectBtn");

        icons[0] = "40002";
        Assert.Equal(icons, Game.Me.CurrentFlipIcons);
        Assert.Equal(new[] { 1 }, Selected(Icons + "/0"));
    }

    private static int[] Selected(string root)
    {
        return Children(root, "SelectFlag");
    }

    private static int[] Locked(string root)
    {
        return Children(root, "BtnLockFlag");
    }

    private static int[] Children(string root, string flag)
    {
        // Find returns null for an inactive object, so an index is counted only where its flag
        // object is active; rows 0 to childCount - 1 are probed.
        return Enumerable.Range(0, Game.Find(root).transform.childCount).Where(i => Game.Find(root + "/" + i + "/" + flag) != null).ToArray();
    }

    private static PlayFlipCardTemplate[] NextBoard(int count)
    {
        // Opens the play panel directly with the four parameters it reads, skipping the level
        // menu; the 1.5 s run lets the board be dealt.
        UIManager.Instance.OpenUI("PlayPanel", new Dictionary<string, object> { { "Count", count }, { "Step", 30 }, { "RewardRate", 1 }, { "Level", 1 } });
        UnityPlayer.Run(1.5f);
        return Game.Find("PlayPanel/TemplateRoot").GetComponentsInChildren<PlayFlipCardTemplate>();
    }
}
