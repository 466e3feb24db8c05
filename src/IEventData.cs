/// <summary>
/// Payload handed to every EventHandler by EventManager.Fire.
/// </summary>
public interface IEventData
{
    string Name { get; }
    object Sender { get; }
}

public delegate void EventHandler(IEventData data);
