/*
 * Shows one cost row: an item's icon, a required amount, and, when asked, a colour for whether the
 * player's package holds enough of that item.
 */
using UnityEngine;
using UnityEngine.UI;

public class CostTemplate : MonoBehaviour
{
    public Text CostNum;
    public Image Icon;
    private ItemConfigData itemData;

    public void SetData(ItemConfigData itemData,int num,bool checkStock = false)
    {
        this.itemData = itemData;
        Icon.enabled = false;

        MonoSingleton<ResourceManager>.Instance.ResourceLoadItemIconSprite(itemData.Icon,(sp)=> 
        {
            // The icon loads asynchronously, so a reused row that has since been given a different
            // item drops the older sprite instead of showing the wrong icon.
            if (this.itemData != itemData) return;

            Icon.sprite = sp;

            Icon.enabled = true;
        });

        CostNum.text = $"x {num}";

        // With a stock check, the text is blue when the package holds at least num and red
        // otherwise; for example, owning 3 against a cost of 5 turns it red, and a missing entry
        // counts as none.
        if (checkStock)
        {
            CostNum.color = Color.blue;

            if (Singleton<PlayerManager>.Instance.Me.PlayerPackageIDToItem.ContainsKey(itemData.ID))
            {
                if (Singleton<PlayerManager>.Instance.Me.PlayerPackageIDToItem[itemData.ID].Num < num)
                {
                    CostNum.color = Color.red;
                }
            }
            else
            {
                CostNum.color = Color.red;
            }
        }
    }
}
