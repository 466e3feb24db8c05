/*
 * Startup and shared-infrastructure tests for the card game, driven through the Game and
 * UnityPlayer helpers. Each test begins with Game.StartFresh, which returns the save folder
 * holding playerData.txt and optionally reads tables from a copied StreamingAssets folder.
 * Game.Restart reruns startup against whatever that folder now holds, so a test can write a save,
 * corrupt it or edit the tables first. The table tests rely on CopyTables, so edits never touch
 * the real StreamingAssets data.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartupTests
{
    /// <summary>
    /// Paths under StartPanel; each must carry a Button once the menu is shown.
    /// </summary>
    private static readonly string[] menuButtons = { "PlayBtn", "GachaBtn", "PackageBtn", "SettingBtn", "ShopBtn", "InfoBtn" };

    [Fact]
    public void StartUpFillsTheLoadingBarThenShowsTheMenuWithAFreshSavedPlayer()
    {
        string folder = Game.StartFresh();
        Game.Restart(0);
        var loading = Object.FindObjectsOfType<StartLoadConfigPanel>().Single();
        Assert.Equal(0, loading.ProgressBar.fillAmount);

        // Advancing 1.5 seconds of simulated time is enough for loading to finish and the menu to
        // replace the loading panel.
        UnityPlayer.Run(1.5f);

        Assert.Equal(1, loading.ProgressBar.fillAmount);
        // Unity's overloaded equality reports a destroyed object as null, so this proves the
        // loading panel was destroyed rather than just hidden.
        Assert.True(loading == null);
        Assert.All(menuButtons, name => Assert.NotNull(Game.Find("StartPanel/" + name).GetComponent<Button>()));
        Assert.Equal(0, Game.Me.PlayerPackageIDToItem[ItemConst.diamondID].Num);
        Assert.Equal("30001", Game.Me.CurrentFlipCard);
        Assert.Equal(ItemConst.defaultFlipIcons, Game.Me.CurrentFlipIcons);
        string saved = File.ReadAllText(Path.Combine(folder, "playerData.txt"));
        // The card ID must not appear in the raw file text, so the save is written encrypted;
        // decrypting it must give JSON whose currentFlipCard is 30001.
        Assert.DoesNotContain("30001", saved);
        Assert.Equal("30001", (string)JObject.Parse(EncryptDecrypt.DecryptData(saved))["currentFlipCard"]);
    }

    [Fact]
    public void TheNextStartLoadsTheSave()
    {
        Game.StartFresh();
        Game.Me.AddItem(ItemConst.diamondID, 70);
        Game.Me.SetCurrentSelectFlipCard("30001");

        Game.Restart();

        Assert.Equal(70, Game.Me.PlayerPackageIDToItem[ItemConst.diamondID].Num);
        // Entry 40001 comes back as FlipIconItemData after the reload, not as a plain item.
        Assert.IsType<FlipIconItemData>(Game.Me.PlayerPackageIDToItem["40001"]);
    }

    [Theory]
    [InlineData("not base64 at all")]
    [InlineData("AAAAAAAAAAAAAAAAAAAAAA==")]
    public void AnUnreadableSaveStartsAFreshPlayer(string content)
    {
        string folder = Game.StartFresh();
        Game.Me.AddItem(ItemConst.diamondID, 70);
        File.WriteAllText(Path.Combine(folder, "playerData.txt"), content);

        Game.Restart();

        Assert.Equal(0, Game.Me.PlayerPackageIDToItem[ItemConst.diamondID].Num);
        // A fresh player starts with exactly 10 package entries, so the 70 diamonds from before
        // the restart were dropped.
        Assert.Equal(10, Game.Me.PlayerPackageIDToItem.Count);
    }

    [Fact]
    public void InfoShowsItsMessageUntilClosedAndMenuButtonsGrowWhilePressed()
    {
        Game.StartFresh();
        Game.Click("StartPanel/InfoBtn");
        Assert.StartsWith("我随便做做", Game.Text("MessagePanel/ContentText"));

        Game.Click("MessagePanel/CloseBtn");
        Assert.Null(Game.Find("MessagePanel"));

        var button = Game.Find("StartPanel/ShopBtn");
        UnityEngine.EventSystems.ExecuteEvents.Execute(button, new UnityEngine.EventSystems.PointerEventData(), UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
        UnityPlayer.Run(0.5f);
        Assert.Equal(new Vector3(1.2f, 1.2f, 1), button.transform.localScale);
        UnityEngine.EventSystems.ExecuteEvents.Execute(button, new UnityEngine.EventSystems.PointerEventData(), UnityEngine.EventSystems.ExecuteEvents.pointerUpHandler);
        UnityPlayer.Run(0.5f);
        Assert.Equal(Vector3.one, button.transform.localScale);
    }

    [Fact]
    public void TablesAreParsedSkippingABlankLineAndARepeatedIDKeepsTheFirstRow()
    {
        string tables = CopyTables();
        string item = Path.Combine(tables, "Item.txt.TD");
        // Decrypts the table, appends a second row with ID 40001 and a blank line, then
        // re-encrypts it so the loader reads the edited text.
        File.WriteAllText(item, EncryptDecrypt.EncryptData(EncryptDecrypt.DecryptData(File.ReadAllText(item)) + "\n40001,2,重复,40001,9,,\n\n"));

        Game.StartFresh(streamingAssets: tables);

        Assert.NotNull(Game.Find("StartPanel"));
        var items = ConfigManager.Instance.ItemConfigDataDict;
        // The duplicate row adds no entry, and 40001 keeps the name from its first row.
        Assert.Equal(41, items.Count);
        Assert.Equal("苹果", items["40001"].Name);
        Assert.Equal(ItemConst.ItemType.FlipCard, items["30002"].Type);
        Assert.Equal(4, ConfigManager.Instance.FlipIconRejectIDToItemDict["9"].Count);
        Assert.Equal(4, ConfigManager.Instance.ItemTypeConfigDataDict[ItemConst.ItemType.FlipCard].Count);
        Assert.Equal(13, ConfigManager.Instance.GachaConfigDataDict.Count);
        var offer = ConfigManager.Instance.ShopConfigDataDict["2"];
        Assert.Equal(("40003", 1), (offer.ItemNumTuple.Item1, offer.ItemNumTuple.Item2));
        // Only the first two fields of each cost tuple are compared: 100 of 10001 and 1 of 20001.
        Assert.Equal(new[] { ("10001", 100), ("20001", 1) }, offer.CostNumTuple.Select(c => (c.Item1, c.Item2)));
    }

    [Fact]
    public void AMissingTableLeavesTheLoadingScreenUp()
    {
        string tables = CopyTables();
        File.Delete(Path.Combine(tables, "Shop.txt.TD"));

        Game.StartFresh(streamingAssets: tables);

        var loading = Object.FindObjectsOfType<StartLoadConfigPanel>().Single();
        // Without the Shop table the bar stops at two thirds, checked to 3 decimal places, and the
        // menu never appears.
        Assert.Equal(2 / 3f, loading.ProgressBar.fillAmount, 3);
        Assert.Null(Game.Find("StartPanel"));
    }

    [Fact]
    public void EventManagerCallsEachRegisteredHandlerUntilUnregistered()
    {
        EventManager.Clear();
        var heard = new List<string>();
        EventHandler first = data => heard.Add("first " + (data as EventData<int>).Data);
        EventHandler second = data => heard.Add("second");
        EventManager.Register("TestEvent", first);
        EventManager.Register("TestEvent", second);
        // A null handler is accepted, and later fires must not fail because of it.
        EventManager.Register("TestEvent", null);

        EventManager.Fire("TestEvent", new EventData<int>(3));
        EventManager.UnRegister("TestEvent", second);
        EventManager.Fire("TestEvent", new EventData<int>(4));
        // Unregistering by name alone removes every remaining handler, so the fire with 5 reaches
        // nobody.
        EventManager.UnRegister("TestEvent");
        EventManager.Fire("TestEvent", new EventData<int>(5));
        // Firing an event with no listeners and no data must not throw.
        EventManager.Fire("NobodyListens");

        Assert.Equal(new[] { "first 3", "second", "first 4" }, heard);
    }

    private static string CopyTables()
    {
        // A new GUID-named folder under the temp path gives each test its own table copy.
        string tables = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "FlipCardTests", System.Guid.NewGuid().ToString())).FullName;
        // Copies only the files directly inside StreamingAssets; subfolders are not copied.
        foreach (string file in Directory.GetFiles(Path.Combine(Application.dataPath, "StreamingAssets")))
        {
            File.Copy(file, Path.Combine(tables, Path.GetFileName(file)));
        }
        return tables;
    }
}
