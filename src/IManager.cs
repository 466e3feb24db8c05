/// <summary>
/// A manager that GameManager starts with Init and stops with Release.
/// </summary>
public interface IManager
{
    void Init();
    void Release();
}
