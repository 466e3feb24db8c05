/// <summary>
/// Event payload carrying one read-only value of type T, set at construction.
/// </summary>
public class EventData<T> : BaseEventData
{
    private readonly T _data;

    public T Data
    {
        get { return _data; }
    }

    public EventData(T data)
    {
        _data = data;
    }
}
