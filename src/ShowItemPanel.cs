/*
 * Shows one item's icon, name and count in a popup that grows from zero scale when opened. Opening
 * reads the item from ParamDictionary under "item" and closes at once if the key is missing.
 * Otherwise it loads the icon asynchronously into one of two images, chosen by whether the item is
 * a FlipCardItemData. Open runs the grow tween and only then enables the close button, so the
 * panel cannot be dismissed mid-animation.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using DG.Tweening;



public class ShowItemPanel : UIBase
{
    public Button CloseBtn;
    public Image FlipCardIcon;
    public Image OtherIcon;
    public Text NameText;
    public Text NumText;
    public Transform Root;

    void Awake()
    {
        CloseBtn.onClick.AddListener(CloseBtnClicked);
        CloseBtn.enabled = false;
        Root.localScale = Vector3.zero;
    }

    void OnDestroy()
    {
        CloseBtn.onClick.RemoveListener(CloseBtnClicked);
    }

    #region OnBtnClick

    private void CloseBtnClicked()
    {
        UIManager.Instance.CloseUI(this);
    }

    #endregion
    public override void Close()
    {
        base.Close();
    }

    public override void Open()
    {
        base.Open();
        Root.DOScale(Vector3.one, 0.4f).OnComplete(() =>
        {
            CloseBtn.enabled = true;
        });
    }

    public override void Opening()
    {
        base.Opening();
        if (!ParamDictionary.ContainsKey("item"))
        {
            UIManager.Instance.CloseUI(this);
            return;
        }
        ItemData item = ParamDictionary["item"] as ItemData;
        if (item is FlipCardItemData)
        {
            ResourceManager.Instance.ResourceLoadItemIconSprite(item.ConfigData.Icon, (Sprite sp) =>
            {
                // The load callback may arrive after the panel is destroyed; Unity's overloaded
                // null check catches that and skips touching destroyed images.
                if (this == null)
                {
                    return;
                }
                FlipCardIcon.sprite = sp;
                FlipCardIcon.gameObject.SetActive(true);
                FlipCardIcon.enabled = true;
            });
        }
        else
        {
            ResourceManager.Instance.ResourceLoadItemIconSprite(item.ConfigData.Icon, (Sprite sp) =>
            {
                if (this == null)
                {
                    return;
                }
                OtherIcon.sprite = sp;
                OtherIcon.gameObject.SetActive(true);
                OtherIcon.enabled = true;
            });
        }
        NameText.text = item.ConfigData.Name;
        // A count of 3 shows as "x 3".
        NumText.text = string.Format("x {0}", item.Num);
    }

    public override void Register()
    {
        base.Register();
    }

    public override void UnRegister()
    {
        base.UnRegister();
    }
}
