/*
 * Loads the item, gacha and shop tables from encrypted text resources into lookup dictionaries and
 * reports progress through EventManager. Init must run first to create the dictionaries.
 * LoadInitConfig then starts each loader, and each loader passes a file name and a row parser to
 * LoadConfig. LoadConfig decrypts the downloaded text, splits each non-empty line on commas and
 * feeds the fields to the parser. Every finished file raises a shared counter and fires
 * LoadedOneConfigEvent, and LoadedAllConfigEvent fires when the counter reaches the number of
 * loaders.
 */
using System.Collections.Generic;
using UnityEngine.Networking;
using System.IO;
using System;
public class ConfigManager : Singleton<ConfigManager>
{
    /// <summary>
    /// Groups FlipIcon items by their Param1 value, the same value FlipIconItemData exposes as
    /// RejectID.
    /// </summary>
    private Dictionary<string, List<ItemConfigData>> flipIconRejectIDToItemDict;
    /// <summary>
    /// Items grouped by type; a list exists for every type that appears in the item table.
    /// </summary>
    private Dictionary<ItemConst.ItemType, List<ItemConfigData>> itemTypeConfigDataDict;
    private Dictionary<string, ItemConfigData> itemConfigDataDict;
    private Dictionary<string, GachaConfigData> gachaConfigDataDict;
    private Dictionary<string, ShopConfigData> shopConfigDataDict;

    /// <summary>
    /// Built by LoadInitConfig; its Count is the total that LoadedOneConfigHandler compares
    /// against.
    /// </summary>
    private List<LoadConfigDelegate> loadConfigAction;
    /// <summary>
    /// Number of files finished in the current load; LoadInitConfig resets it to zero.
    /// </summary>
    private int currentLoadedCount;

    public Dictionary<string, List<ItemConfigData>> FlipIconRejectIDToItemDict
    {
        get
        {
            return flipIconRejectIDToItemDict;
        }
    }

    public Dictionary<ItemConst.ItemType, List<ItemConfigData>> ItemTypeConfigDataDict
    {
        get
        {
            return itemTypeConfigDataDict;
        }
    }

    public Dictionary<string, ItemConfigData> ItemConfigDataDict
    {
        get
        {
            return itemConfigDataDict;
        }
    }

    public Dictionary<string, GachaConfigData> GachaConfigDataDict
    {
        get
        {
            return gachaConfigDataDict;
        }
    }

    public Dictionary<string, ShopConfigData> ShopConfigDataDict
    {
        get
        {
            return shopConfigDataDict;
        }
    }

    public override void Init()
    {
        base.Init();
        itemConfigDataDict = new Dictionary<string, ItemConfigData>();
        gachaConfigDataDict = new Dictionary<string, GachaConfigData>();
        itemTypeConfigDataDict = new Dictionary<ItemConst.ItemType, List<ItemConfigData>>();
        shopConfigDataDict = new Dictionary<string, ShopConfigData>();
        flipIconRejectIDToItemDict = new Dictionary<string, List<ItemConfigData>>();
    }

    public override void Release()
    {
        itemConfigDataDict.Clear();
        gachaConfigDataDict.Clear();
        itemTypeConfigDataDict.Clear();
        shopConfigDataDict.Clear();
        flipIconRejectIDToItemDict.Clear();
        base.Release();
    }

    public void LoadInitConfig()
    {
        loadConfigAction = new List<LoadConfigDelegate>()
        {
            LoadItemConfig,
            LoadGachaConfig,
            LoadShopConfig,
        };
        currentLoadedCount = 0;
        // Announces how many files will load (3 with the list above) before any loader is started.
        EventManager.Fire("LoadConfigStartEvent", new EventData<int>(loadConfigAction.Count));
        foreach (LoadConfigDelegate loadMethod in loadConfigAction)
        {
            // Each loader only requests its file; completion is counted in LoadConfig's callback,
            // not in this loop.
            loadMethod?.Invoke();
        }
    }

    private void LoadItemConfig()
    {
        // Columns are ID, numeric type, name, icon and three free parameters; a row with fewer
        // than seven fields, or a non-numeric type, throws.
        LoadConfig("Item.txt.TD", (string[] strs) =>
        {
            ItemConfigData tmpData  = new ItemConfigData();
            tmpData.ID              = strs[0];
            tmpData.Type            = (ItemConst.ItemType)int.Parse(strs[1]);
            tmpData.Name            = strs[2];
            tmpData.Icon            = strs[3];
            tmpData.Param1          = strs[4];
            tmpData.Param2          = strs[5];
            tmpData.Param3          = strs[6];
            // A repeated ID logs an error and drops the later row, so the first row with that ID
            // stays.
            if (itemConfigDataDict.ContainsKey(tmpData.ID))
            {
                MDebug.LogError("Item Config Item.txt Contains Repeated ID : " + tmpData.ID);
                return;
            }
            itemConfigDataDict.Add(tmpData.ID, tmpData);
            // The type list is created before the FlipIcon branch, and the item is appended to it
            // last.
            if (!itemTypeConfigDataDict.ContainsKey(tmpData.Type))
            {
                itemTypeConfigDataDict.Add(tmpData.Type, new List<ItemConfigData>());
            }
            // FlipIcon rows are also indexed by Param1; for example, two icons whose Param1 is "7"
            // both go into the "7" list.
            if (tmpData.Type == ItemConst.ItemType.FlipIcon)
            {
                if (!flipIconRejectIDToItemDict.ContainsKey(tmpData.Param1))
                {
                    flipIconRejectIDToItemDict.Add(tmpData.Param1, new List<ItemConfigData>());
                }
                flipIconRejectIDToItemDict[tmpData.Param1].Add(tmpData);
            }
            itemTypeConfigDataDict[tmpData.Type].Add(tmpData);
        });
    }

    private void LoadGachaConfig()
    {
        LoadConfig("Gacha.txt.TD", (string[] strs) =>
        {
            GachaConfigData tmpData = new GachaConfigData();
            tmpData.ID      = strs[0];
            tmpData.ItemID  = strs[1];
            // Weight must parse as an int, otherwise parsing the row throws.
            tmpData.Weight  = int.Parse(strs[2]);
            tmpData.Effect  = strs[3];
            if (gachaConfigDataDict.ContainsKey(tmpData.ID))
            {
                MDebug.LogError("Gacha Config Gacha.txt Contains Repeated ID : " + tmpData.ID);
                return;
            }
            gachaConfigDataDict.Add(tmpData.ID, tmpData);
        });
    }

    private void LoadShopConfig()
    {
        LoadConfig("Shop.txt.TD", (string[] strs) =>
        {
            ShopConfigData tmpData = new ShopConfigData();
            tmpData.ID = strs[0];

            // Column 2 has the form itemID/count; for example, "a/5" gives ("a", 5).
            string[] itemNumStrs = strs[1].Split('/');
            tmpData.ItemNumTuple = new Tuple<string, int>(itemNumStrs[0], int.Parse(itemNumStrs[1]));

            // Column 3 holds one or more costs separated by semicolons, each written as
            // itemID/count; for example, "a/2;b/3" gives (a,2) and (b,3).
            string[] costItemStrs = strs[2].Split(';');

            tmpData.CostNumTuple = new List<Tuple<string, int>>(costItemStrs.Length);
            for(int i = 0; i < costItemStrs.Length; ++i)
            {
                string[] costItemKindStrs = costItemStrs[i].Split('/');
                tmpData.CostNumTuple.Add(
                    new Tuple<string, int>(
                        costItemKindStrs[0],
                        int.Parse(costItemKindStrs[1])));
            }

            tmpData.Icon = strs[3];

            // Duplicates are checked only after the whole row is parsed; the first row with an ID
            // is the one kept.
            if (shopConfigDataDict.ContainsKey(tmpData.ID))
            {
                MDebug.LogError("Shop Config Shop.txt Contains Repeated ID : " + tmpData.ID);
                return;
            }
            shopConfigDataDict.Add(tmpData.ID, tmpData);
        });
    }

    private void LoadConfig(string fileName, Action<string[]> loadDataAction)
    {
        // Requests the text resource. The lambda parses it on success, and LoadConfigError handles
        // failure.
        MonoSingleton<DownloadManager>.Instance.ResourceLoadText(fileName, (data) =>
        {
            // The resource holds Base64 ciphertext in EncryptDecrypt's format; decrypting it
            // yields the comma-separated table.
            StringReader sr = new StringReader(EncryptDecrypt.DecryptData(data));
            string line = "";
            while ((line = sr.ReadLine()) != null)
            {
                string[] tmpStrs = line.Split(',');
                // Only truly empty lines are skipped; a line of spaces still reaches the parser as
                // a one-field row.
                if (line.Length == 0)
                    continue;
                loadDataAction?.Invoke(tmpStrs);
            }
            // Counted only after every row of this file has been parsed.
            LoadedOneConfigHandler();
        }, LoadConfigError, false);
    }

    /// <summary>
    /// A failed file fires LoadConfigErrorEvent and is not counted, so the counter cannot reach the
    /// total and LoadedAllConfigEvent does not fire for that load.
    /// </summary>
    private void LoadConfigError()
    {
        MDebug.LogError("Config Load File Error");
        EventManager.Fire("LoadConfigErrorEvent");
    }

    private void LoadedOneConfigHandler()
    {
        currentLoadedCount++;
        EventManager.Fire("LoadedOneConfigEvent", new EventData<int>(currentLoadedCount));
        // The equality test fires the event once per load, when the last file finishes, for
        // example the third of three.
        if (currentLoadedCount == loadConfigAction.Count)
        {
            EventManager.Fire("LoadedAllConfigEvent");
        }
    }

    /// <summary>
    /// Parameterless loader signature used by the loadConfigAction list.
    /// </summary>
    private delegate void LoadConfigDelegate();
}
