using System.Collections.Generic;

/// <summary>
/// JSON shape of the save file, written by DataManager and read by Player: items, selections,
/// completion counts per level and reward flags.
/// </summary>
public class PlayerSaveData
{
    public List<ItemData> PackageItemDatas;
    public string currentFlipCard;
    public List<string> currentFlipIcons;

    public int easyCompletedCount;
    public int normalCompletedCount;
    public int hardCompletedCount;

    public bool easyRewardGet;
    public bool normalRewardGet;
    public bool hardRewardGet;
}
