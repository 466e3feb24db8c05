/*
 * Exercises the shop and package panels: listing, buying, refusing a purchase, and the recycled
 * scrolling list of offers. OpenShopWith seeds a fresh profile with items and opens the shop;
 * ShownButtons reports which of the three purchase buttons is active for the selected offer, and
 * CellIcons reads the sprite names of the active offer cells in child order. Each drag is one
 * begin, drag and end with a horizontal delta, followed by frames so the list can settle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// At most one of these is expected to be active; none shows before an offer is selected or for
    /// a locked item.
    /// </summary>
    private static readonly string[] buyButtons = { "BuyBtn", "BoughtBtn", "CannotBuyBtn" };

    private static void OpenShopWith(params (string id, int num)[] items)
    {
        Game.StartFresh();
        foreach (var item in items)
        {
            Game.Me.AddItem(item.id, item.num);
        }
        Game.Click("StartPanel/ShopBtn");
    }

    private static string[] ShownButtons()
    {
        return buyButtons.Where(name => Game.Find("ShopPanel/" + name) != null).ToArray();
    }

    private static string[] CellIcons()
    {
        return Game.Find("ShopPanel/ShopItemList/content").GetComponentsInChildren<ShopItemTemplate>().Select(cell => cell.Icon.sprite.name).ToArray();
    }

    [Fact]
    public void PackageListsTheEggsAndDiamondsScalingInAndClosesOverTheMenu()
    {
        Game.StartFresh();
        Game.Me.AddItem(ItemConst.diamondID, 500);
        Game.Me.AddItem("20001", 3);

        Assert.Null(UnityPlayer.Execute(new[] { "click", "StartPanel/PackageBtn" }));
        UnityPlayer.Run(0.1f);
        float scale = Game.Find("PackagePanel/DoShowAnimationRect").transform.localScale.x;
        // 0.1 s into the opening animation the panel is part-way scaled, neither collapsed nor
        // full; by 1.5 s it is at full size.
        Assert.InRange(scale, 0.01f, 0.99f);
        UnityPlayer.Run(1.4f);

        Assert.Equal(Vector3.one, Game.Find("PackagePanel/DoShowAnimationRect").transform.localScale);
        // Only the egg gets a row; the 500 diamonds appear in the header count instead.
        var row = Assert.Single(Game.Find("PackagePanel/ItemGridRoot").GetComponentsInChildren<PackageItemTemplate>());
        Assert.Equal("x 3", row.NumText.text);
        Assert.Equal("20001", row.Icon.sprite.name);
        Assert.Equal("500", Game.Text("PackagePanel/DiamondNum"));

        Game.Click("PackagePanel/CloseBtn");
        Assert.Null(Game.Find("PackagePanel"));
        Assert.NotNull(Game.Find("StartPanel/ShopBtn"));
    }

    [Fact]
    public void BuyingAnOfferPaysItsCostsGrantsTheItemAndShowsIt()
    {
        OpenShopWith((ItemConst.diamondID, 500), ("20001", 3));
        Assert.Empty(ShownButtons());

        // Offer 1 costs 100 diamonds and one 20001 egg, as the counts after buying show, and
        // grants icon 40003.
        Game.Click("ShopPanel/ShopItemList/content/1/SelectBtn");
        Assert.Equal("葡萄", Game.Text("ShopPanel/ItemName"));
        Assert.Equal("x 1", Game.Text("ShopPanel/ItemNum"));
        Assert.Equal(new[] { "BuyBtn" }, ShownButtons());
        Game.Click("ShopPanel/BuyBtn");

        Assert.Equal(400, Game.Me.PlayerPackageIDToItem[ItemConst.diamondID].Num);
        Assert.Equal(2, Game.Me.PlayerPackageIDToItem["20001"].Num);
        // The icon arrives as an unlocked flip-icon item.
        Assert.True(((FlipIconItemData)Game.Me.PlayerPackageIDToItem["40003"]).IsUnlock);
        Assert.Equal("葡萄", Game.Text("ShowItemPanel/NameText"));
        Assert.Equal("x 1", Game.Text("ShowItemPanel/NumText"));
        // Once bought, the same offer shows the bought button instead of buy.
        Assert.Equal(new[] { "BoughtBtn" }, ShownButtons());

        Game.Click("ShopPanel/ReturnBtn");
        Assert.Null(Game.Find("ShopPanel"));
        Assert.NotNull(Game.Find("StartPanel/ShopBtn"));
        Game.Restart();
        // After Restart the spend and the egg count are read back from the saved profile.
        Assert.Equal(400, Game.Me.PlayerPackageIDToItem[ItemConst.diamondID].Num);
        Assert.Equal(2, Game.Me.PlayerPackageIDToItem["20001"].Num);
    }

    [Theory]
    [InlineData(500, 0, false)]
    [InlineData(99, 1, true)]
    public void AnOfferWithAMissingOrShortCostCannotBeBought(int diamonds, int eggs, bool diamondsShort)
    {
        OpenShopWith((ItemConst.diamondID, diamonds), ("20001", eggs));

        Game.Click("ShopPanel/ShopItemList/content/1/SelectBtn");

        Assert.Equal(new[] { "CannotBuyBtn" }, ShownButtons());
        var costs = Game.Find("ShopPanel/CostPanel").GetComponentsInChildren<CostTemplate>();
        // Costs are listed diamonds first and egg second; the one that falls short is red, the
        // other blue.
        Assert.Equal(new[] { diamondsShort ? Color.red : Color.blue, diamondsShort ? Color.blue : Color.red }, costs.Select(cost => cost.CostNum.color));
        Game.Click("ShopPanel/CannotBuyBtn");
        Assert.Equal("所需材料资源不足", Game.Text("MessagePanel/ContentText"));
        // The refused purchase spends nothing.
        Assert.Equal(diamonds, Game.Me.PlayerPackageIDToItem[ItemConst.diamondID].Num);
    }

    /// <summary>
    /// The third case adds 30002 with a count of 0, which leaves it locked: no button is shown and
    /// nothing is spent.
    /// </summary>
    [Theory]
    [InlineData("40003", 1, 1, "BoughtBtn")]
    [InlineData("30002", 3, 1, "BoughtBtn")]
    [InlineData("30002", 3, 0, null)]
    public void AnOwnedIconOrCardBackShowsBoughtAndALockedOneNoButton(string id, int cell, int num, string shown)
    {
        OpenShopWith((ItemConst.diamondID, 500), ("20001", 3), (id, num));
        // This drag scrolls far enough that cell 3 holds 30002, while cell 1 still holds 40003.
        Assert.Null(UnityPlayer.Execute(new[] { "drag", "ShopPanel/ShopItemList", "-100" }));
        UnityPlayer.Run(0.1f);

        Game.Click("ShopPanel/ShopItemList/content/" + cell + "/SelectBtn");

        Assert.Equal(shown == null ? new string[0] : new[] { shown }, ShownButtons());
        if (shown != null)
        {
            Game.Click("ShopPanel/BoughtBtn");
            Assert.Equal("已购买过此物品，无需重复购买", Game.Text("MessagePanel/ContentText"));
        }
        // Whatever button is shown, the diamonds stay at 500.
        Assert.Equal(500, Game.Me.PlayerPackageIDToItem[ItemConst.diamondID].Num);
    }

    [Fact]
    public void ABoughtCardBackIsShownAsACardBack()
    {
        OpenShopWith((ItemConst.diamondID, 300), ("20001", 3));
        Assert.Null(UnityPlayer.Execute(new[] { "drag", "ShopPanel/ShopItemList", "-100" }));
        UnityPlayer.Run(0.1f);
        Game.Click("ShopPanel/ShopItemList/content/3/SelectBtn");

        Game.Click("ShopPanel/BuyBtn");

        Assert.Equal("30002", Game.Find("ShowItemPanel/FlipCardIcon").GetComponent<UnityEngine.UI.Image>().sprite.name);
        // A card back fills the card-back image and leaves the other icon image without a sprite.
        Assert.Null(Game.Find("ShowItemPanel/OtherIcon").GetComponent<UnityEngine.UI.Image>().sprite);
    }

    [Fact]
    public void AnEggLeavesThePackageAtExactlyZeroOnly()
    {
        Game.StartFresh();
        // 20001 goes to 2 and then exactly 0, so it is removed; 20002 goes to 1 and then -2, so it
        // is kept.
        Game.Me.AddItems(new List<ItemData> { new ItemData("20001", 2), new ItemData("20001", -2), new ItemData("20002", 1), new ItemData("20002", -3) });

        Assert.False(Game.Me.PlayerPackageIDToItem.ContainsKey("20001"));
        Assert.DoesNotContain("20001", Game.Me.PlayerPackageTypeToID[ItemConst.ItemType.Egg]);
        Assert.Equal(-2, Game.Me.PlayerPackageIDToItem["20002"].Num);
        // Adding zero diamonds leaves a diamond entry holding 0 rather than removing it.
        Game.Me.AddItem(ItemConst.diamondID, 0);
        Assert.Equal(0, Game.Me.PlayerPackageIDToItem[ItemConst.diamondID].Num);
    }

    [Fact]
    public void TheOfferListFillsTheViewportAndRecyclesItsCellsOnADrag()
    {
        OpenShopWith();
        var cells = Game.Find("ShopPanel/ShopItemList/content").GetComponentsInChildren<ShopItemTemplate>();
        // Only three cells are active in the viewport at the start.
        Assert.Equal(new[] { "20001", "40003", "40007" }, CellIcons());

        Assert.Null(UnityPlayer.Execute(new[] { "drag", "ShopPanel/ShopItemList", "-150" }));
        UnityPlayer.Run(1.5f);
        // A drag of -150 brings four offers into view.
        Assert.Equal(new[] { "40003", "40007", "30002", "30003" }, CellIcons());

        Assert.Null(UnityPlayer.Execute(new[] { "drag", "ShopPanel/ShopItemList", "-400" }));
        UnityPlayer.Run(1.5f);
        Assert.Equal(new[] { "30002", "30003", "30004", "40032" }, CellIcons());
        var after = Game.Find("ShopPanel/ShopItemList/content").GetComponentsInChildren<ShopItemTemplate>();
        // Assert.Subset takes the superset first: every cell from the start is still present after
        // both drags, so the drags reuse the original cells.
        Assert.Subset(after.ToHashSet(), cells.ToHashSet());
        Game.Click("ShopPanel/ShopItemList/content/3/SelectBtn");
        // Cell 3 now holds 40032, the last offer in view, and selecting it shows that offer's
        // name.
        Assert.Equal("锤子", Game.Text("ShopPanel/ItemName"));
    }
}
