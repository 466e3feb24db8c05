/// <summary>
/// Flip-card item. It repeats ItemData's config lookup and reports IsUnlock as true while its count
/// is above zero; IsUnlock is left out of saved JSON.
/// </summary>
public class FlipCardItemData : ItemData
{
    public FlipCardItemData(string id, int num) : base(id, num)
    {
        if (!Singleton<ConfigManager>.Instance.ItemConfigDataDict.ContainsKey(id))
        {
            MDebug.LogError("ItemConfig Not Find ID " + id);
            return;
        }

        this.id         = id;
        this.num        = num;
        configData      = Singleton<ConfigManager>.Instance.ItemConfigDataDict[id];
    }

    [Newtonsoft.Json.JsonIgnore]
    public bool IsUnlock
    {
        get
        {
            return num > 0;
        }
    }
}
