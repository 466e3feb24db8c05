/*
 * Runs the inventory panel. Opening fills the grid and the diamond counter from the player's
 * package, and Open then plays a scale-up animation on the content rect. The close button asks the
 * UI manager to close this panel. Listeners are added in Awake and removed in OnDestroy.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PackagePanel : UIBase
{
    public GameObject ItemTemplate;
    public Transform ItemGridRoot;
    public Text DiamondNum;
    public Transform DoShowAnimationRect;
    public Button CloseBtn;

    public void Awake()
    {
        CloseBtn.onClick.AddListener(CloseBtnClicked);
    }

    public override void Close()
    {
        base.Close();
    }

    public void OnDestroy()
    {
        CloseBtn.onClick.RemoveListener(CloseBtnClicked);
    }

    public override void Open()
    {
        base.Open();

        DoShowAnimation();
    }

    public override void Opening()
    {
        base.Opening();

        SetPackageData();
        SetDiamondData();
    }

    public override void Register()
    {
        base.Register();
    }

    public override void UnRegister()
    {
        base.UnRegister();
    }

    /// <summary>
    /// Adds one cell per package item whose config type is in the package's list of shown types;
    /// other items stay hidden. Existing grid children are left in place.
    /// </summary>
    private void SetPackageData()
    {
        if (Singleton<PlayerManager>.Instance.Me.PlayerPackageIDToItem.Count == 0)
        {
            return;
        }

        foreach (var item in Singleton<PlayerManager>.Instance.Me.PlayerPackageIDToItem.Values)
        {
            if (ItemConst.ShowInPackageItemTypes.Contains(item.ConfigData.Type))
            {
                var packageItemObj = Instantiate(ItemTemplate);

                // Passing false keeps the template's local layout values, so the grid lays out the
                // cell instead of it keeping its world position.
                packageItemObj.transform.SetParent(ItemGridRoot, false);

                packageItemObj.GetComponent<PackageItemTemplate>().SetData(item);
            }
        }
    }

    private void SetDiamondData()
    {
        if (Singleton<PlayerManager>.Instance.Me.PlayerPackageIDToItem == null) return;

        // With no diamond entry, the counter keeps whatever text it already had.
        if (!Singleton<PlayerManager>.Instance.Me.PlayerPackageIDToItem.ContainsKey(ItemConst.diamondID)) return;

        DiamondNum.text = Singleton<PlayerManager>.Instance.Me.PlayerPackageIDToItem[ItemConst.diamondID].Num.ToString();
    }

    private void DoShowAnimation()
    {
        // Tweens the rect's scale to one over 0.3 seconds, which shows as growth only if the rect
        // starts at a smaller scale.
        DoShowAnimationRect.DOScale(Vector3.one, 0.3f);
    }

    private void CloseBtnClicked()
    {
        Singleton<UIManager>.Instance.CloseUI(this);
    }
}
