/// <summary>
/// Tunable game numbers: the diamond cost of one and ten gacha pulls and, per difficulty, the pair
/// count, step number and reward rate. All of them are mutable static fields.
/// </summary>
public static class GameConst
{
    public static int GachaOneCostDiamondNum = 200;
    public static int GachaTenCostDiamondNum = 1800;

    /// <summary>
    /// Levels: pairs of cards, steps and reward rate.
    /// </summary>
    public static int EasyPairCount = 4;
    public static int EasyStepNum = 20;
    public static int EasyRewardRate = 5;
    public static int NormalPairCount = 6;
    public static int NormalStepNum = 28;
    public static int NormalRewardRate = 10;
    public static int HardPairCount = 8;
    public static int HardStepNum = 36;
    public static int HardRewardRate = 15;
}
