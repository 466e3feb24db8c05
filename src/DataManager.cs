/*
 * Saves and loads player progress as encrypted JSON in a file under Unity's persistent data path.
 * Init must run before either call, because it builds the path. SavePlayerData copies the current
 * Player from PlayerManager into a PlayerSaveData, serializes it with Json.NET, encrypts it and
 * overwrites the file. GetPlayerData reverses those steps.
 */
using System;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

public class DataManager : Singleton<DataManager>
{
    private readonly string playerDataFileName = "playerData.txt";
    private string playerDataFilePath;

    public override void Init()
    {
        base.Init();
        playerDataFilePath = Application.persistentDataPath + "/" + playerDataFileName;
    }

    public override void Release()
    {
        base.Release();
    }

    public PlayerSaveData GetPlayerData()
    {
        PlayerSaveData tmpData;
        if (File.Exists(playerDataFilePath))
        {
            // A file that fails to decrypt or deserialize gives null, the same as a missing file,
            // and Player's constructor treats null as a new player.
            try
            {
                tmpData = JsonConvert.DeserializeObject<PlayerSaveData>(EncryptDecrypt.DecryptData(File.ReadAllText(playerDataFilePath)));
            }
            catch (Exception)
            {
                tmpData = null;
            }
        }
        else
        {
            return null;
        }
        return tmpData;
    }

    public void SavePlayerData()
    {
        // Nothing is written until a player exists.
        if(Singleton<PlayerManager>.Instance.Me == null)
        {
            return;
        }
        PlayerSaveData data = new PlayerSaveData();
        data.PackageItemDatas = new System.Collections.Generic.List<ItemData>();
        // Only ID and Num of each item reach the JSON; the other ItemData properties are marked
        // JsonIgnore.
        data.PackageItemDatas.AddRange(Singleton<PlayerManager>.Instance.Me.PlayerPackageIDToItem.Values);
        data.currentFlipCard = Singleton<PlayerManager>.Instance.Me.CurrentFlipCard;
        data.currentFlipIcons = Singleton<PlayerManager>.Instance.Me.CurrentFlipIcons;

        data.easyCompletedCount     = Singleton<PlayerManager>.Instance.Me.EasyCompletedCount;
        data.normalCompletedCount   = Singleton<PlayerManager>.Instance.Me.NormalCompletedCount;
        data.hardCompletedCount     = Singleton<PlayerManager>.Instance.Me.HardCompletedCount;
        data.easyRewardGet          = Singleton<PlayerManager>.Instance.Me.EasyRewardGet;
        data.normalRewardGet        = Singleton<PlayerManager>.Instance.Me.NormalRewardGet;
        data.hardRewardGet          = Singleton<PlayerManager>.Instance.Me.HardRewardGet;

        string tmpData = EncryptDecrypt.EncryptData(JsonConvert.SerializeObject(data));
        // WriteAllText replaces the whole file on every save.
        File.WriteAllText(playerDataFilePath, tmpData);
    }

}
