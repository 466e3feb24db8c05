/*
 * Shows the player's diamond count and runs one or ten draws through a shared Draw method that
 * differs only in cost and result function. Draw checks the balance, takes prizes from
 * GachaManager, applies the cost and every prize in a single AddItems call, refreshes the count,
 * then starts a coroutine that plays each prize's effect and opens ShowItemPanel for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gacha screen: one or ten draws paid in diamonds; each prize shows its effect, then ShowItemPanel.
/// </summary>
public class GachaPanel : UIBase
{
    public Text DiamondNum;
    public Button OneDrawBtn;
    public Button TenDrawBtn;
    public Button ReturnBtn;
    public Transform EffectRoot;

    private void Awake()
    {
        OneDrawBtn.onClick.AddListener(OneDrawBtnClicked);
        TenDrawBtn.onClick.AddListener(TenDrawBtnClicked);
        ReturnBtn.onClick.AddListener(ReturnBtnClicked);
    }

    private void OnDestroy()
    {
        OneDrawBtn.onClick.RemoveListener(OneDrawBtnClicked);
        TenDrawBtn.onClick.RemoveListener(TenDrawBtnClicked);
        ReturnBtn.onClick.RemoveListener(ReturnBtnClicked);
    }

    public override void Opening()
    {
        base.Opening();
        SetDiamondData();
    }

    /// <summary>
    /// A package without a diamond entry counts as 0 diamonds.
    /// </summary>
    private int GetDiamondNum()
    {
        var package = PlayerManager.Instance.Me.PlayerPackageIDToItem;
        return package.ContainsKey(ItemConst.diamondID) ? package[ItemConst.diamondID].Num : 0;
    }

    private void SetDiamondData()
    {
        DiamondNum.text = GetDiamondNum().ToString();
    }

    private void OneDrawBtnClicked()
    {
        Draw(GameConst.GachaOneCostDiamondNum, () => new[] { GachaManager.Instance.GetOneDrawResult() });
    }

    private void TenDrawBtnClicked()
    {
        Draw(GameConst.GachaTenCostDiamondNum, GachaManager.Instance.GetTenDrawResult);
    }

    private void Draw(int cost, Func<GachaConfigData[]> getResult)
    {
        // With too few diamonds only a message is shown; nothing is spent or drawn.
        if (GetDiamondNum() < cost)
        {
            UIManager.Instance.ShowMessage("钻石不足");
            return;
        }

        GachaConfigData[] prizes = getResult();
        // The cost goes in as a negative diamond change, then one entry of 1 per prize, so a ten
        // draw sends 11 entries, with repeated prizes as separate entries. Items are granted
        // before any effect plays.
        List<ItemData> itemDatas = new List<ItemData>() { new ItemData(ItemConst.diamondID, -cost) };
        foreach (var prize in prizes)
        {
            itemDatas.Add(new ItemData(prize.ItemID, 1));
        }
        PlayerManager.Instance.Me.AddItems(itemDatas);
        SetDiamondData();

        StartCoroutine(ShowPrizes(prizes));
    }

    private IEnumerator ShowPrizes(GachaConfigData[] prizes)
    {
        foreach (var prize in prizes)
        {
            GameObject effectPrefab = null;
            // The flag ends the wait once the load callback has run, whether it ran at once or on
            // a later frame.
            bool loaded = false;
            ResourceManager.Instance.ResourceLoadParticleObject(prize.Effect, (GameObject obj) =>
            {
                effectPrefab = obj;
                loaded = true;
            });
            while (!loaded)
            {
                yield return null;
            }
            GameObject effect = Instantiate(effectPrefab, EffectRoot);
            // Each effect waits its own DelayNextActionTime; the next prize starts loading right
            // after ShowItemPanel opens, without waiting for it to close.
            yield return new WaitForSeconds(effect.GetComponent<GachaShowEffectData>().DelayNextActionTime);
            Destroy(effect);
            UIManager.Instance.OpenUI("ShowItemPanel", new Dictionary<string, object>() {
                {"item", ItemManager.Instance.CreateItemData(prize.ItemID, 1) }
            });
        }
    }

    private void ReturnBtnClicked()
    {
        // StartPanel is opened first and this panel closed in the callback, which OpenUI runs
        // after StartPanel's Opening and Open.
        UIManager.Instance.OpenUI("StartPanel", null, () =>
        {
            UIManager.Instance.CloseUI(this);
        });
    }
}
