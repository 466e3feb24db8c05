/// <summary>
/// Plain-object singleton created on first access to Instance with new(). Instance does not call
/// Init, so callers must; Init and Release are empty hooks.
/// </summary>
public class Singleton<T> : IManager where T : new()
{
    private static T instance;
    public static T Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }

    public virtual void Init()
    {
    }

    public virtual void Release()
    {
    }
}
