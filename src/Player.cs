/*
 * Holds one player's state in memory: the item package, the selected flip card and icons,
 * completion counts per level and reward flags. The constructor builds this state from saved data
 * or from defaults. Each successful public change then asks DataManager to save, and DataManager
 * reads this same object back through PlayerManager. Items live in two indexes, ID to item and
 * type to ID list, which are changed only through AddItemToDict and RemoveItemFromDict.
 */
using System.Collections.Generic;
using System.Linq;

public class Player
{
    /// <summary>
    /// Maps each ID to its live item; there is one entry per ID, and its Num accumulates every
    /// addition.
    /// </summary>
    private readonly Dictionary<string, ItemData> playerPackageIDToItem = new Dictionary<string, ItemData>();
    /// <summary>
    /// Maps each type to the IDs held; an ID stays listed when its count drops to zero, unless it
    /// is auto-removed.
    /// </summary>
    private readonly Dictionary<ItemConst.ItemType, List<string>> playerPackageTypeToID = new Dictionary<ItemConst.ItemType, List<string>>();

    private string currentFlipCard;
    private List<string> currentFlipIcons;

    private int easyCompletedCount;
    private int normalCompletedCount;
    private int hardCompletedCount;

    private bool easyRewardGet;
    private bool normalRewardGet;
    private bool hardRewardGet;

    public Dictionary<string, ItemData> PlayerPackageIDToItem
    {
        get
        {
            return playerPackageIDToItem;
        }
    }

    public Dictionary<ItemConst.ItemType, List<string>> PlayerPackageTypeToID
    {
        get
        {
            return playerPackageTypeToID;
        }
    }

    public string CurrentFlipCard
    {
        get
        {
            return currentFlipCard;
        }
    }

    public List<string> CurrentFlipIcons
    {
        get
        {
            return currentFlipIcons;
        }
    }

    public int EasyCompletedCount
    {
        get
        {
            return easyCompletedCount;
        }
    }

    public int NormalCompletedCount
    {
        get
        {
            return normalCompletedCount;
        }
    }

    public int HardCompletedCount
    {
        get
        {
            return hardCompletedCount;
        }
    }

    public bool EasyRewardGet
    {
        get
        {
            return easyRewardGet;
        }
    }

    public bool NormalRewardGet
    {
        get
        {
            return normalRewardGet;
        }
    }

    public bool HardRewardGet
    {
        get
        {
            return hardRewardGet;
        }
    }

    public Player(PlayerSaveData data)
    {
        // Missing save data, or a save without an item list, starts a fresh player.
        if (data == null || data.PackageItemDatas == null)
        {
            InitNewPlayerData();
            return;
        }
        LoadPlayerData(data);
    }

    private void InitNewPlayerData()
    {
        // Diamonds start at 0 but still get an entry, so later additions merge into an existing
        // stack.
        AddItemToDict(Singleton<ItemManager>.Instance.CreateItemData(ItemConst.diamondID, 0));
        AddItemToDict(Singleton<ItemManager>.Instance.CreateItemData(ItemConst.defaultFlipCard, 1));
        foreach (string tmpID in ItemConst.defaultFlipIcons)
        {
            AddItemToDict(Singleton<ItemManager>.Instance.CreateItemData(tmpID, 1));
        }
        currentFlipCard = ItemConst.defaultFlipCard;
        // Copied, so changing icons never alters the shared defaults list.
        currentFlipIcons = new List<string>(ItemConst.defaultFlipIcons);

        easyCompletedCount = 0;
        normalCompletedCount = 0;
        hardCompletedCount = 0;

        easyRewardGet = false;
        normalRewardGet = false;
        hardRewardGet = false;

    }

    private void LoadPlayerData(PlayerSaveData data)
    {
        foreach (ItemData item in data.PackageItemDatas)
        {
            // Each saved item is recreated from just its ID and count and merged into both
            // indexes.
            AddItemToDict(Singleton<ItemManager>.Instance.CreateItemData(item.ID, item.Num));
        }
        currentFlipCard     = data.currentFlipCard;
        currentFlipIcons    = data.currentFlipIcons;

        easyCompletedCount      = data.easyCompletedCount;
        normalCompletedCount    = data.normalCompletedCount;
        hardCompletedCount      = data.hardCompletedCount;

        easyRewardGet   = data.easyRewardGet;
        normalRewardGet = data.normalRewardGet;
        hardRewardGet   = data.hardRewardGet;

    }

    /// <summary>
    /// The amount is added to any existing stack, so a negative amount subtracts. Afterwards, an
    /// auto-clear type whose total is exactly zero is removed; for example, an Egg at 1 plus -1
    /// disappears.
    /// </summary>
    public void AddItem(string id, int num, bool saveData = true)
    {
        // Unknown IDs are rejected before ItemManager is called, and nothing is saved.
        if(!Singleton<ConfigManager>.Instance.ItemConfigDataDict.ContainsKey(id))
        {
            MDebug.LogError("AddItem ID " + id + " Not Fine In Config");
            return;
        }
        AddItemToDict(Singleton<ItemManager>.Instance.CreateItemData(id, num));
        // Reads the merged stack rather than the new object, so the zero check sees the total.
        CheckPlayerItemAutoRemove(playerPackageIDToItem[id]);
        if (saveData)
        {
            Singleton<DataManager>.Instance.SavePlayerData();
        }
    }

    /// <summary>
    /// Adds every item without saving, then writes once at the end.
    /// </summary>
    public void AddItems(List<ItemData> itemDatas)
    {
        foreach(ItemData item in itemDatas)
        {
            AddItem(item.ID, item.Num, false);
        }
        Singleton<DataManager>.Instance.SavePlayerData();
    }

    private void CheckPlayerItemAutoRemove(ItemData itemData)
    {
        // Removal needs a count of exactly zero and a type listed in NeedAutoClearItemTypes.
        if(itemData.Num == 0 && ItemConst.NeedAutoClearItemTypes.Contains(itemData.ConfigData.Type))
        {
            RemoveItemFromDict(itemData);
        }
    }

    /// <summary>
    /// For a new ID, this object is stored; for an existing ID, its Num is added to the stored
    /// object and this object is dropped. Null input from a failed creation is ignored.
    /// </summary>
    private void AddItemToDict(ItemData itemData)
    {
        if (itemData == null)
        {
            return;
        }
        if (!playerPackageIDToItem.ContainsKey(itemData.ID))
        {
            // The null placeholder lets the next check handle a new ID and an empty slot the same
            // way.
            playerPackageIDToItem.Add(itemData.ID, null);
        }
        if (playerPackageIDToItem[itemData.ID] == null)
        {
            playerPackageIDToItem[itemData.ID] = itemData;
        }
        else
        {
            playerPackageIDToItem[itemData.ID].Num += itemData.Num;
            
        }
        if (!playerPackageTypeToID.ContainsKey(itemData.Type))
        {
            playerPackageTypeToID.Add(itemData.Type, new List<string>());
        }
        // The Contains check keeps each ID only once in its type list.
        if (!playerPackageTypeToID[itemData.Type].Contains(itemData.ID))
        {
            playerPackageTypeToID[itemData.Type].Add(itemData.ID);
        }
    }


    private void RemoveItemFromDict(ItemData itemData)
    {
        if (playerPackageIDToItem.ContainsKey(itemData.ID))
        {
            playerPackageIDToItem.Remove(itemData.ID);
        }
        if(playerPackageTypeToID.ContainsKey(itemData.Type) && playerPackageTypeToID[itemData.Type].Contains(itemData.ID))
        {
            playerPackageTypeToID[itemData.Type].Remove(itemData.ID);
        }
    }

    /// <summary>
    /// The card must already be listed under FlipCard in the type index; otherwise the call logs an
    /// error and does not save.
    /// </summary>
    public void SetCurrentSelectFlipCard(string id)
    {
        if(playerPackageTypeToID.ContainsKey(ItemConst.ItemType.FlipCard) && playerPackageTypeToID[ItemConst.ItemType.FlipCard].Contains(id))
        {
            currentFlipCard = id;
            Singleton<DataManager>.Instance.SavePlayerData();
        }
        else
        {
            MDebug.LogError("Player Not Contains ID " + id + " Card");
        }
    }

    /// <summary>
    /// Puts newID in place of oldID in the current icons, or adds it when oldID is not there.
    /// </summary>
    public void SetCurrentSelectFlipIcon(string oldID, string newID)
    {
        if(playerPackageTypeToID.ContainsKey(ItemConst.ItemType.FlipIcon) && playerPackageTypeToID[ItemConst.ItemType.FlipIcon].Contains(newID))
        {
            // For example, with icons [a,b], oldID b and newID c, the list becomes [a,c]; with
            // oldID x it becomes [a,b,c].
            int index = currentFlipIcons.IndexOf(oldID);
            if (index >= 0)
            {
                currentFlipIcons[index] = newID;
            }
            else
            {
                currentFlipIcons.Add(newID);
            }
            Singleton<DataManager>.Instance.SavePlayerData();
        }
        else
        {
            MDebug.LogError("Player Not Contains ID " + newID + " Icon");
        }
    }

    /// <summary>
    /// Levels 1, 2 and 3 map to easy, normal and hard; any other level changes nothing but still
    /// saves.
    /// </summary>
    public void AddCompletedCount(int level, int count)
    {
        switch (level)
        {
            case 1:
                easyCompletedCount += count;
                break;
            case 2:
                normalCompletedCount += count;
                break;
            case 3:
                hardCompletedCount += count;
                break;
            default:
                break;
        }
        Singleton<DataManager>.Instance.SavePlayerData();
    }

    /// <summary>
    /// Uses the same level mapping as AddCompletedCount; other levels leave every flag unchanged
    /// but still save.
    /// </summary>
    public void ChangeRewardState(int level, bool isComplete)
    {
        switch (level)
        {
            case 1:
                easyRewardGet = isComplete;
                break;
            case 2:
                normalRewardGet = isComplete;
                break;
            case 3:
                hardRewardGet = isComplete;
                break;
            default:
                break;
        }
        Singleton<DataManager>.Instance.SavePlayerData();
    }
}
