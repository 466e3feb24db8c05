/// <summary>
/// One gacha table row: ID, item ID, integer weight and effect string.
/// </summary>
public class GachaConfigData
{
    public string ID;
    public string ItemID;
    public int Weight;
    public string Effect;
}
