/*
 * Fixed item data: type numbers matching the item table's type column, IDs given to new players,
 * special icon IDs reused as completion rewards, and the type lists used for package display and
 * automatic removal.
 */
using System.Collections.Generic;

public static class ItemConst
{
    /// <summary>
    /// Values must match the numbers in column two of the item table.
    /// </summary>
    public enum ItemType
    {
        Egg     = 1,
        FlipIcon    = 2,
        FlipCard    = 3,
        Diamond = 8,
    }
    public static string diamondID          = "10001";
    public static string defaultFlipCard    = "30001";
    public static List<string> defaultFlipIcons = new List<string>()
    {
        "40001",
        "40005",
        "40009",
        "40012",
        "40016",
        "40020",
        "40024",
        "40027",
    };
    public static string scrollIconID = "40031";
    public static string hammerIconID = "40032";
    public static string breadIconID  = "40033";
    public static string swordIconID  = "40034";

    public static string EasyCompletedRewardID      = scrollIconID;
    public static string NormalCompletedRewardID    = breadIconID;
    public static string HardCompletedRewardID      = swordIconID;

    public static ItemType[] ShowInPackageItemTypes     = {ItemType.Egg};
    /// <summary>
    /// Player removes an item of these types when its count becomes exactly zero.
    /// </summary>
    public static ItemType[] NeedAutoClearItemTypes     = {ItemType.Egg};

}
