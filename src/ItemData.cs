/// <summary>
/// Owned item stack. The constructor looks up the ID in ConfigManager's item table and keeps the
/// row and its type; an unknown ID logs an error and leaves the fields unset. Only ID and Num go
/// into saved JSON, and Num is writable so stacks can merge.
/// </summary>
public class ItemData
{
    private readonly ItemConst.ItemType itemType;
    protected int       num;
    protected string    id;
    protected ItemConfigData    configData;

    public ItemData(string id, int num)
    {
        if (!Singleton<ConfigManager>.Instance.ItemConfigDataDict.ContainsKey(id))
        {
            MDebug.LogError("ItemConfig Not Find ID " + id);
            return;
        }

        this.id = id;
        this.num = num;
        configData = Singleton<ConfigManager>.Instance.ItemConfigDataDict[id];
        itemType = configData.Type;
    }

    [Newtonsoft.Json.JsonIgnore]
    public ItemConst.ItemType Type
    {
        get
        {
            return itemType;
        }
    }

    public int Num
    {
        get
        {
            return num;
        }

        set
        {
            num = value;
        }
    }

    public string ID
    {
        get
        {
            return id;
        }
    }

    [Newtonsoft.Json.JsonIgnore]
    public ItemConfigData ConfigData
    {
        get
        {
            return configData;
        }
    }
}
