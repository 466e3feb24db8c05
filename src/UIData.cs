/// <summary>
/// Holds a UI entry's name, resource path and display layer, as given to the constructor.
/// </summary>
public class UIData
{
    public string UIName;
    public string UIPath;
    public UILayer Layer;

    public UIData(string UIName, string UIPath, UILayer Layer)
    {
        this.UIName = UIName;
        this.UIPath = UIPath;
        this.Layer = Layer;
    }
}
