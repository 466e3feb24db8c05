/// <summary>
/// Event payload that stores an optional sender; Name is the full runtime type name, so each
/// subclass reports its own.
/// </summary>
public class BaseEventData : IEventData
{
    public BaseEventData()
    {
    }

    public BaseEventData(object sender)
    {
        Sender = sender;
    }

    public string Name
    {
        get { return GetType().FullName; }
    }

    public object Sender { get; private set; }
}
