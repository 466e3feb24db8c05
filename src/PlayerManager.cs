/*
 * Creates the local player once all config has loaded: the handler builds a Player from
 * DataManager's save data and saves straight away. Me returns null until then.
 */
using UnityEngine;

public class PlayerManager : Singleton<PlayerManager>
{
    private Player player;

    public override void Init()
    {
        base.Init();

        EventManager.Register("LoadedAllConfigEvent", LoadedAllConfigEventHandler);
    }

    public override void Release()
    {
        EventManager.UnRegister("LoadedAllConfigEvent", LoadedAllConfigEventHandler);

        base.Release();
    }

    public Player Me
    {
        get
        {
            return player;
        }
    }

    public void InitPlayer()
    {
        PlayerSaveData data = DataManager.Instance.GetPlayerData();
        player = CreatePlayer(data);
        DataManager.Instance.SavePlayerData();
    }

    private Player CreatePlayer(PlayerSaveData data)
    {
        return new Player(data);
    }

    private void LoadedAllConfigEventHandler(IEventData data)
    {
        InitPlayer();
    }
}
