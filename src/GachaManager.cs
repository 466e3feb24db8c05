/*
 * Draws gacha prizes by weight. When the config-loaded event arrives, the pool is copied into
 * parallel arrays of prizes and running weight totals. Each draw picks a random integer from 1 to
 * the grand total and returns the prize whose band contains it. Before that event, both draw
 * methods return null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GachaManager : Singleton<GachaManager>
{
    private bool configInit;
    private GachaConfigData[] prizes; // 奖池数据
    /// <summary>
    /// Stores running totals, not raw weights: per-item weights of 5, 3 and 2 are stored as 5, 8
    /// and 10.
    /// </summary>
    private int[] weights; // 奖池权重

    public override void Init()
    {
        base.Init();

        configInit = false;
        EventManager.Register("LoadedAllConfigEvent", LoadedAllConfigEventHandler);
    }

    public override void Release()
    {
        EventManager.UnRegister("LoadedAllConfigEvent", LoadedAllConfigEventHandler);
        configInit = false;

        base.Release();
    }

    public GachaConfigData GetOneDrawResult()
    {
        if (!configInit)
        {
            return null;
        }

        int randomNum = GetRandomNum();
        int prizeIndex = GetPrizeIndex(randomNum);
        return prizes[prizeIndex];
    }

    public GachaConfigData[] GetTenDrawResult()
    {
        if (!configInit)
        {
            return null;
        }

        GachaConfigData[] drawResult = new GachaConfigData[10];
        for (int i = 0; i < drawResult.Length; ++i)
        {
            int randomNum = GetRandomNum();
            int prizeIndex = GetPrizeIndex(randomNum);
            drawResult[i] = prizes[prizeIndex];
        }

        return drawResult;
    }

    private void LoadedAllConfigEventHandler(IEventData data)
    {
        InitGachaData();
    }

    private void InitGachaData()
    {
        Dictionary<string, GachaConfigData>.ValueCollection values = ConfigManager.Instance.GachaConfigDataDict.Values;
        prizes = new GachaConfigData[values.Count];
        weights = new int[values.Count];

        int mapIndex = 0;
        int nextWeight = 0;
        foreach (var item in values)
        {
            prizes[mapIndex] = item;
            weights[mapIndex] = (nextWeight + item.Weight);
            nextWeight = weights[mapIndex];
            mapIndex++;
        }

        configInit = true;
    }

    private int GetRandomNum()
    {
        if (weights == null || weights.Length == 0)
        {
            return 0;
        }

        // Unity's integer Random.Range excludes its maximum, so adding 1 gives values from 1 up to
        // the last running total; with totals 5, 8 and 10 that range is 1 to 10.
        return UnityEngine.Random.Range(1, weights[weights.Length - 1] + 1);
    }

    private int GetPrizeIndex(int randomNum)
    {
        if (weights == null || weights.Length == 0)
        {
            return -1;
        }

        int lowValue = 0;
        int highValue;
        for (int i = 0; i < weights.Length; ++i)
        {
            if (i == 0)
            {
                lowValue = 0;
            }
            else
            {
                lowValue = weights[i - 1];
            }
            highValue = weights[i];
            // Band i covers the values above the previous total up to its own total. With totals
            // 5, 8 and 10, a roll of 6 lands in band 1 because 5 < 6 <= 8. A zero weight makes an
            // empty band, so that prize is never drawn.
            if (randomNum > lowValue && randomNum <= highValue)
            {
                return i;
            }
        }

        return -1;
    }

}
