/*
 * Fills a reused shop list cell with an offer's product icon and one cost row per cost item. A
 * button click raises a selection event that carries the offer. Listeners are added in Awake and
 * removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemTemplate : MonoBehaviour, IScrollCellContent<ShopConfigData>
{
    public Image Icon;
    public Transform CostPanel;
    public CostTemplate CostTemplate;
    public Button SelectBtn;
    private ShopConfigData data;

    private void Awake()
    {
        SelectBtn.onClick.AddListener(SelectBtnClicked);
    }

    private void OnDestroy()
    {
        SelectBtn.onClick.RemoveListener(SelectBtnClicked);
    }

    private void SelectBtnClicked()
    {
        // The click is ignored until the cell has been given an offer.
        if (data != null)
        {
            EventManager.Fire("SelectShopItemEvent", new EventData<ShopConfigData>(data));
        }
    }

    public void ScrollCellContent(int index, ShopConfigData data)
    {
        this.data = data;

        Icon.enabled = false;

        // Clears the previous offer's cost rows. Destroy takes effect at the end of the frame, and
        // the new rows are parented afterwards.
        for (int i = 0; i < CostPanel.childCount; i++)
        {
            Destroy(CostPanel.GetChild(i).gameObject);
        }

        // The icon comes from the first member of the item tuple, looked up in the item config.
        var itemConfigData = Singleton<ConfigManager>.Instance.ItemConfigDataDict[data.ItemNumTuple.Item1];
        var iconPath = itemConfigData.Icon;

        MonoSingleton<ResourceManager>.Instance.ResourceLoadItemIconSprite(iconPath, (sp) =>
        {
            // A reused cell may have been given a newer offer before this load finished.
            if (this.data != data) return;

            Icon.sprite = sp;

            Icon.enabled = true;
        });

        // One row is added per cost entry, with the item from the first member of the tuple and
        // the amount from the second; the rows are built without a stock check.
        for (int i = 0; i < data.CostNumTuple.Count; i++)
        {
            var newCostObj = Instantiate(CostTemplate.gameObject).GetComponent<CostTemplate>();

            var configItemData = Singleton<ConfigManager>.Instance.ItemConfigDataDict[data.CostNumTuple[i].Item1];

            newCostObj.SetData(configItemData, data.CostNumTuple[i].Item2);

            newCostObj.transform.SetParent(CostPanel, false);
        }
    }
}
