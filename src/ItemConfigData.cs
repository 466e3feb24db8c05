/// <summary>
/// One item table row as parsed by ConfigManager, with the seven columns in order.
/// </summary>
public class ItemConfigData
{
    public string ID;
    public ItemConst.ItemType Type;
    public string Name;
    public string Icon;
    public string Param1;
    public string Param2;
    public string Param3;
}
