using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One package row: the item's icon and its count.
/// </summary>
public class PackageItemTemplate : MonoBehaviour
{
    public Image Icon;
    public Text NumText;
    private ItemData itemData;

    public void SetData(ItemData item)
    {
        itemData = item;
        Icon.enabled = false;

        MonoSingleton<ResourceManager>.Instance.ResourceLoadItemIconSprite(item.ConfigData.Icon, (sp) =>
        {
            // Ignores a late sprite load if this row was given another item meanwhile.
            if (itemData != item) return;

            Icon.sprite = sp;

            Icon.enabled = true;
        });

        NumText.text = $"x {item.Num}";
    }
}
