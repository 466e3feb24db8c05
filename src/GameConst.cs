public static class GameConst
{
    /// <summary>
    /// Ten draws cost 9× one draw: 1800 instead of 2000.
    /// </summary>
    public static int GachaOneCostDiamondNum = 200;
    public static int GachaTenCostDiamondNum = 1800;
}
