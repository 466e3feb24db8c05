/*
 * Builds the runtime item object for a config ID and picks the ItemData subclass from the item's
 * configured type.
 */
using System;
using UnityEngine;

public class ItemManager : Singleton<ItemManager>
{
    public override void Init()
    {
        base.Init();
    }

    public override void Release()
    {
        base.Release();
    }

    public ItemData CreateItemData(string id, int num = 0)
    {
        // An ID that is not in the item config is logged and gives null, so callers must check the
        // result.
        if (!ConfigManager.Instance.ItemConfigDataDict.ContainsKey(id))
        {
            MDebug.LogError("Create Item ID " + id + " Not Find In ItemConfig");
            return null;
        }

        ItemConst.ItemType itemType = ConfigManager.Instance.ItemConfigDataDict[id].Type;
        ItemData itemData;
        // FlipIcon and FlipCard items get their own subclasses; every other type becomes a plain
        // ItemData that holds the ID and count, with the count defaulting to 0.
        switch (itemType)
        {
            case ItemConst.ItemType.FlipIcon:
                itemData = CreateFlipIconItemData(id, num);
                break;
            case ItemConst.ItemType.FlipCard:
                itemData = CreateFlipCardItemData(id, num);
                break;
            default:
                itemData = CreateNormalItemData(id, num);
                break;
        }

        return itemData;
    }

    private ItemData CreateNormalItemData(string id, int num = 0)
    {
        return new ItemData(id, num);
    }

    private FlipCardItemData CreateFlipCardItemData(string id, int num = 0)
    {
        return new FlipCardItemData(id, num);
    }

    private FlipIconItemData CreateFlipIconItemData(string id, int num = 0)
    {
        return new FlipIconItemData(id, num);
    }
}
