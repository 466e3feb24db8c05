/*
 * Shows how many times each difficulty was completed, starts a game and claims completion rewards.
 * Difficulties are numbered 1 (easy), 2 (normal) and 3 (hard), and the same number goes to
 * PlayPanel in StartLevel and to ChangeRewardState in GetReward. Start buttons open PlayPanel with
 * that difficulty's GameConst pair count, step count and reward rate, then close this panel;
 * reward buttons pass the player's current count and claimed flag to GetReward.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level select: starts an easy, normal or hard game, shows how often each was completed and pays
/// each level's completion reward once.
/// </summary>
public class LevelSelectPanel : UIBase
{
    public Button EasyStartBtn;
    public Button NormalStartBtn;
    public Button HardStartBtn;
    public Text EasyCompletedText;
    public Text NormalCompletedText;
    public Text HardCompletedText;
    public Button EasyRewardBtn;
    public Button NormalRewardBtn;
    public Button HardRewardBtn;
    public Button ReturnBtn;

    public void Awake()
    {
        EasyStartBtn.onClick.AddListener(EasyStartBtnClicked);
        NormalStartBtn.onClick.AddListener(NormalStartBtnClicked);
        HardStartBtn.onClick.AddListener(HardStartBtnClicked);
        EasyRewardBtn.onClick.AddListener(EasyRewardBtnClicked);
        NormalRewardBtn.onClick.AddListener(NormalRewardBtnClicked);
        HardRewardBtn.onClick.AddListener(HardRewardBtnClicked);
        ReturnBtn.onClick.AddListener(ReturnBtnClicked);
    }

    public void OnDestroy()
    {
        EasyStartBtn.onClick.RemoveListener(EasyStartBtnClicked);
        NormalStartBtn.onClick.RemoveListener(NormalStartBtnClicked);
        HardStartBtn.onClick.RemoveListener(HardStartBtnClicked);
        EasyRewardBtn.onClick.RemoveListener(EasyRewardBtnClicked);
        NormalRewardBtn.onClick.RemoveListener(NormalRewardBtnClicked);
        HardRewardBtn.onClick.RemoveListener(HardRewardBtnClicked);
        ReturnBtn.onClick.RemoveListener(ReturnBtnClicked);
    }

    /// <summary>
    /// The counters are read only here, so they change only when the panel is opened again, as it
    /// is after returning from play.
    /// </summary>
    public override void Opening()
    {
        base.Opening();
        var me = Singleton<PlayerManager>.Instance.Me;
        EasyCompletedText.text = me.EasyCompletedCount.ToString();
        NormalCompletedText.text = me.NormalCompletedCount.ToString();
        HardCompletedText.text = me.HardCompletedCount.ToString();
    }

    private void EasyStartBtnClicked()
    {
        StartLevel(GameConst.EasyPairCount, GameConst.EasyStepNum, GameConst.EasyRewardRate, 1);
    }

    private void NormalStartBtnClicked()
    {
        StartLevel(GameConst.NormalPairCount, GameConst.NormalStepNum, GameConst.NormalRewardRate, 2);
    }

    private void HardStartBtnClicked()
    {
        StartLevel(GameConst.HardPairCount, GameConst.HardStepNum, GameConst.HardRewardRate, 3);
    }

    private void EasyRewardBtnClicked()
    {
        var me = Singleton<PlayerManager>.Instance.Me;
        // Count and claimed flag are read at click time, so a reward claimed earlier in this panel
        // is seen on the next click.
        GetReward(1, me.EasyCompletedCount, me.EasyRewardGet, ItemConst.EasyCompletedRewardID);
    }

    private void NormalRewardBtnClicked()
    {
        var me = Singleton<PlayerManager>.Instance.Me;
        GetReward(2, me.NormalCompletedCount, me.NormalRewardGet, ItemConst.NormalCompletedRewardID);
    }

    private void HardRewardBtnClicked()
    {
        var me = Singleton<PlayerManager>.Instance.Me;
        GetReward(3, me.HardCompletedCount, me.HardRewardGet, ItemConst.HardCompletedRewardID);
    }

    private void ReturnBtnClicked()
    {
        UIManager.Instance.OpenUI("StartPanel", null, () => { UIManager.Instance.CloseUI(this); });
    }

    private void StartLevel(int count, int step, int rate, int level)
    {
        // PlayPanel receives the settings under these keys in its ParamDictionary.
        UIManager.Instance.OpenUI("PlayPanel", new Dictionary<string, object>()
        {
            {"Count", count},
            {"Step", step},
            {"RewardRate", rate},
            {"Level", level}
        }, () =>
        {
            // This panel closes only after PlayPanel has been opened, as OpenUI runs the callback
            // last.
            UIManager.Instance.CloseUI(this);
        });
    }

    private void GetReward(int level, int completedCount, bool rewardGet, string id)
    {
        // Completion is checked before the claimed flag, so a count of 0 shows the first message
        // even if the flag is set.
        if (completedCount <= 0)
        {
            UIManager.Instance.ShowMessage("需要先完成此关卡才能领取奖励");
            return;
        }
        if (rewardGet)
        {
            UIManager.Instance.ShowMessage("已领取过此奖励，无需重复领取");
            return;
        }
        // The item is added before the reward is marked as claimed, and ShowItemPanel shows a new
        // ItemData of one of it.
        Singleton<PlayerManager>.Instance.Me.AddItem(id, 1);
        Singleton<PlayerManager>.Instance.Me.ChangeRewardState(level, true);
        UIManager.Instance.OpenUI("ShowItemPanel", new Dictionary<string, object>()
        {
            {"item", Singleton<ItemManager>.Instance.CreateItemData(id, 1)}
        });
    }
}
