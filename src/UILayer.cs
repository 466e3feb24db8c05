/// <summary>
/// Layers draw in this order, so a later layer covers an earlier one.
/// </summary>
public enum UILayer
{
    Normal,
    Popup,
    Top,
}
