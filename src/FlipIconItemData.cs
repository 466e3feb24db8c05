/// <summary>
/// Flip-icon item. After the same config lookup as ItemData, it copies its row's Param1 into
/// RejectID, the key ConfigManager uses to group icons. It reports IsUnlock while its count is
/// positive; both properties are excluded from JSON.
/// </summary>
public class FlipIconItemData : ItemData
{
    private string rejectID;
    public FlipIconItemData(string id, int num) : base(id, num)
    {
        if (!Singleton<ConfigManager>.Instance.ItemConfigDataDict.ContainsKey(id))
        {
            MDebug.LogError("ItemConfig Not Find ID " + id);
            return;
        }

        this.id     = id;
        this.num    = num;
        configData  = Singleton<ConfigManager>.Instance.ItemConfigDataDict[id];
        rejectID    = configData.Param1;
    }

    [Newtonsoft.Json.JsonIgnore]
    public bool IsUnlock
    {
        get
        {
            return num > 0;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public string RejectID
    {
        get
        {
            return rejectID;
        }
    }
}
