/*
 * Boots the game on Awake: it initialises each manager in a fixed order, then opens the config
 * loading panel with a callback that starts loading the initial config.
 */
using UnityEngine;

public class GameManager : MonoSingleton<GameManager>, IManager
{
    public override void Awake()
    {
        base.Awake();
        InitManager();
    }

    private void InitManager()
    {
        MonoSingleton<GameManager>.Instance.Init();
        DataManager.Instance.Init();
        MonoSingleton<ResourceManager>.Instance.Init();
        UIManager.Instance.Init();
        GachaManager.Instance.Init();
        CameraManager.Instance.Init();
        ConfigManager.Instance.Init();
        PlayerManager.Instance.Init();

        // GachaManager and PlayerManager register for LoadedAllConfigEvent inside their Init,
        // which runs before this call starts config loading.
        UIManager.Instance.OpenUI("StartLoadConfigPanel", null, () =>
        {
            ConfigManager.Instance.LoadInitConfig();
        });
    }
}
