/*
 * A shop screen that fills a scrolling list with every shop config entry when it starts, then
 * shows details for whichever entry arrives through "SelectShopItemEvent". The display step stores
 * the entry in currentSelectShopItem, and CheckStock and the buy handler read it from there, so
 * both depend on a selection having been made first. Buying checks the player's holdings, sends
 * the costs and the bought item to the player in one AddItems call, opens a panel showing the item
 * and then redraws the selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopPanel : UIBase
{
    public LoopScrollRect ShopItemList;
    public Image ItemIcon;
    public Text ItemNum;
    public Text ItemName;
    public Transform CostPanel; 
    public CostTemplate CostTemplate;
    public Button BuyBtn;
    public Button BoughtBtn;
    public Button CannotBuyBtn;
    public Button ReturnBtn;

    private ShopConfigData currentSelectShopItem;

    /// <summary>
    /// Each listener added here is removed in OnDestroy.
    /// </summary>
    private void Awake()
    {
        ReturnBtn.onClick.AddListener(ReturnBtnClicked);
        CannotBuyBtn.onClick.AddListener(CannotBuyBtnClicked);
        BoughtBtn.onClick.AddListener(BoughtBtnClicked);
        BuyBtn.onClick.AddListener(BuyBtnClicked);
    }

    private void OnDestroy()
    {
        ReturnBtn.onClick.RemoveListener(ReturnBtnClicked);
        CannotBuyBtn.onClick.RemoveListener(CannotBuyBtnClicked);
        BoughtBtn.onClick.RemoveListener(BoughtBtnClicked);
        BuyBtn.onClick.RemoveListener(BuyBtnClicked);
    }

    public override void Opening()
    {
        base.Opening();
    }

    public override void Open()
    {
        base.Open();
    }

    public override void Register()
    {
        base.Register();

        EventManager.Register("SelectShopItemEvent", SelectShopItemEventHandler);
    }

    public override void UnRegister()
    {
        // The handler is unregistered before the base teardown runs, the reverse of the order in
        // Register.
        EventManager.UnRegister("SelectShopItemEvent", SelectShopItemEventHandler);

        base.UnRegister();
    }

    public override void Close()
    {
        base.Close();
    }


    void Start()
    {
        SetShopItemListData();
    }

    void SetShopItemListData()
    {
        // Every value in the shop dictionary is handed to the list, and RefillCells rebuilds the
        // visible cells from it.
        ShopItemList.SetData(ConfigManager.Instance.ShopConfigDataDict.Values);
        ShopItemList.RefillCells();
    }

    void UpdateShowItemData(ShopConfigData shopConfigData)
    {
        currentSelectShopItem = shopConfigData;

        // All three buttons are hidden first so that none from a previous selection stays visible.
        BuyBtn.gameObject.SetActive(false);
        BoughtBtn.gameObject.SetActive(false);
        CannotBuyBtn.gameObject.SetActive(false);

        // The dictionary indexer throws if the item ID is missing from the config. Item1 is the ID
        // and Item2 the count, so (5, 3) shows "x 3".
        var itemConfigData = ConfigManager.Instance.ItemConfigDataDict[shopConfigData.ItemNumTuple.Item1];
        ItemName.text = itemConfigData.Name;
        ItemNum.text = string.Format("x {0}", shopConfigData.ItemNumTuple.Item2);

        // The sprite is set and the image enabled only when the load callback runs.
        MonoSingleton<ResourceManager>.Instance.ResourceLoadItemIconSprite(itemConfigData.Icon, (Sprite sp) => {
            ItemIcon.sprite = sp;
            ItemIcon.enabled = true;
        });

        // Unity's Destroy is deferred to the end of the frame, so childCount and the indices stay
        // stable while this loop runs.
        for (int i = 0; i < CostPanel.childCount; i++)
        {
            Destroy(CostPanel.GetChild(i).gameObject);
        }
        for (int i = 0; i < shopConfigData.CostNumTuple.Count; i++)
        {
            // One cost row is made per cost entry. Passing false to SetParent keeps the template's
            // local layout.
            var costTemp = Instantiate(this.CostTemplate.gameObject).GetComponent<CostTemplate>();
            var costConfigData = ConfigManager.Instance.ItemConfigDataDict[shopConfigData.CostNumTuple[i].Item1];
            costTemp.SetData(costConfigData, shopConfigData.CostNumTuple[i].Item2, true);
            costTemp.transform.SetParent(CostPanel, false);
        }

        var stock = CheckStock();
        BuyBtn.gameObject.SetActive(stock);
        CannotBuyBtn.gameObject.SetActive(!stock);

        // An owned flip icon or card hides both buy buttons. Bought is shown only when IsUnlock is
        // true, so when it is false no button is left visible.
        if (PlayerManager.Instance.Me.PlayerPackageIDToItem.ContainsKey(shopConfigData.ItemNumTuple.Item1))
        {
            var itemData = PlayerManager.Instance.Me.PlayerPackageIDToItem[shopConfigData.ItemNumTuple.Item1];
            if(itemData is FlipIconItemData)
            {
                BoughtBtn.gameObject.SetActive((itemData as FlipIconItemData).IsUnlock);
                BuyBtn.gameObject.SetActive(false);
                CannotBuyBtn.gameObject.SetActive(false);
            }
            if(itemData is FlipCardItemData)
            {
                BoughtBtn.gameObject.SetActive((itemData as FlipCardItemData).IsUnlock);
                BuyBtn.gameObject.SetActive(false);
                CannotBuyBtn.gameObject.SetActive(false);
            }
        }
    }

    private bool CheckStock()
    {
        // An empty cost list returns true. A missing item stops the loop at once, while a short
        // count only clears the flag: cost (7, 10) with 4 held gives false.
        var stock = true;
        foreach (var item in currentSelectShopItem.CostNumTuple)
        {
            if (PlayerManager.Instance.Me.PlayerPackageIDToItem.ContainsKey(item.Item1))
            {
                if(PlayerManager.Instance.Me.PlayerPackageIDToItem[item.Item1].Num < item.Item2)
                {
                    stock = false;
                }
            }
            else
            {
                stock = false;
                break;
            }
        }
        return stock;
    }

    void SelectShopItemEventHandler(IEventData data)
    {
        // This assumes the event carries EventData<ShopConfigData>.
        var castData = data as EventData<ShopConfigData>;
        UpdateShowItemData(castData.Data);
    }

    void ReturnBtnClicked()
    {
        // This panel is closed in the callback, after StartPanel has opened.
        UIManager.Instance.OpenUI("StartPanel", null, () =>
        {
            UIManager.Instance.CloseUI(this);
        });
    }

    void CannotBuyBtnClicked()
    {
        UIManager.Instance.ShowMessage("所需材料资源不足");
    }

    void BoughtBtnClicked()
    {
        UIManager.Instance.ShowMessage("已购买过此物品，无需重复购买");
    }

    void BuyBtnClicked()
    {
        // Holdings are checked again because they may have changed since the buttons were drawn.
        if (!CheckStock())
        {
            CannotBuyBtnClicked();
            return;
        }

        List<ItemData> itemDatas = new List<ItemData>();
        for (int i = 0; i < currentSelectShopItem.CostNumTuple.Count; i++)
        {
            // Costs are sent as negative amounts, so cost (7, 10) becomes ItemData(7, -10).
            itemDatas.Add(new ItemData(currentSelectShopItem.CostNumTuple[i].Item1, -currentSelectShopItem.CostNumTuple[i].Item2));
        }
        itemDatas.Add(new ItemData(currentSelectShopItem.ItemNumTuple.Item1, currentSelectShopItem.ItemNumTuple.Item2));
        PlayerManager.Instance.Me.AddItems(itemDatas);

        UIManager.Instance.OpenUI("ShowItemPanel", new Dictionary<string, object>() {
            {"item", ItemManager.Instance.CreateItemData(currentSelectShopItem.ItemNumTuple.Item1, currentSelectShopItem.ItemNumTuple.Item2) }
        });

        // The redraw lets the buttons reflect the new holdings, such as Bought for an unlocked
        // flip item.
        UpdateShowItemData(currentSelectShopItem);
    }
}
