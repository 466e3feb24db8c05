/*
 * Runs the start menu: Awake wires each of the six buttons to a handler and OnDestroy unwires
 * them. Most handlers ask UIManager to open another panel by name. Play, Gacha and Shop also pass
 * a callback that closes this panel. Package and Settings pass null, so this panel is not closed
 * by them. Info only shows a fixed text message.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartPanel : UIBase
{
    public Button PlayBtn;
    public Button GachaBtn;
    public Button PackageBtn;
    public Button SettingBtn;
    public Button ShopBtn;
    public Button InfoBtn;
    /// <summary>
    /// Buttons must be assigned before Awake runs, since each is dereferenced here.
    /// </summary>
    public void Awake()
    {
        PlayBtn.onClick.AddListener(PlayBtnClicked);
        GachaBtn.onClick.AddListener(GachaBtnClicked);
        PackageBtn.onClick.AddListener(PackageBtnClicked);
        SettingBtn.onClick.AddListener(SettingBtnClicked);
        ShopBtn.onClick.AddListener(ShopBtnClicked);
        InfoBtn.onClick.AddListener(InfoBtnClicked);
    }
    /// <summary>
    /// These lifecycle overrides only forward to UIBase and add no behavior of their own.
    /// </summary>
    public override void Close()
    {
        base.Close();
    }
    public void OnDestroy()
    {
        // Removal matches the earlier AddListener calls because delegates made from the same
        // method on the same instance compare equal.
        PlayBtn.onClick.RemoveListener(PlayBtnClicked);
        GachaBtn.onClick.RemoveListener(GachaBtnClicked);
        PackageBtn.onClick.RemoveListener(PackageBtnClicked);
        SettingBtn.onClick.RemoveListener(SettingBtnClicked);
        ShopBtn.onClick.RemoveListener(ShopBtnClicked);
        InfoBtn.onClick.RemoveListener(InfoBtnClicked);
    }
    public override void Open()
    {
        base.Open();
    }

    public override void Opening()
    {
        base.Opening();
    }

    public override void Register()
    {
        base.Register();
    }

    public override void UnRegister()
    {
        base.UnRegister();
    }

    void GachaBtnClicked()
    {
        // The callback closes this panel through UIManager rather than closing it directly.
        UIManager.Instance.OpenUI("GachaPanel", null, () =>
        {
            UIManager.Instance.CloseUI(this);
        });
    }
    void PackageBtnClicked()
    {
        UIManager.Instance.OpenUI("PackagePanel", null, null);
    }

    void SettingBtnClicked()
    {
        UIManager.Instance.OpenUI("FlipSettingPanel", null, null);
    }
    void PlayBtnClicked()
    {
        UIManager.Instance.OpenUI("LevelSelectPanel", null, () =>
        {
            UIManager.Instance.CloseUI(this);
        });
    }
    void ShopBtnClicked()
    {
        UIManager.Instance.OpenUI("ShopPanel", null, () =>
        {
            UIManager.Instance.CloseUI(this);
        });
    }
    void InfoBtnClicked()
    {
        // Shows a message and opens no panel.
        UIManager.Instance.ShowMessage("我随便做做，你随便玩玩，无广告无内购无氪金，免费游戏。有bug可联系QQ:100000000反馈。");
    }
}
