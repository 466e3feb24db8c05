/// <summary>
/// UI effect component that also holds a float delay before the next action.
/// </summary>
public class GachaShowEffectData : UIEffect
{
    public float DelayNextActionTime;
}
