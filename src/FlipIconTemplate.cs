/*
 * Shows one selectable flip icon. SetData stores the item config and an optional click callback,
 * starts an asynchronous icon load and sets the lock overlays from the player's package. A click
 * passes this icon to the callback, and the owner marks the choice with Select or UnSelect.
 * SetSelectAction lets a panel replace the callback after SetData has run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FlipIconTemplate : MonoBehaviour
{
    public GameObject IconLockFlag;
    public GameObject BtnLockFlag;
    public Image Icon;
    public GameObject SelectFlag;
    public Button SelectBtn;

    public ItemConfigData ConfigData { get; private set; }
    public Action<FlipIconTemplate> SelectActionEvent;

    private void Awake()
    {
        SelectBtn.onClick.AddListener(SelectBtnClicked);
    }

    private void OnDestroy()
    {
        SelectBtn.onClick.RemoveListener(SelectBtnClicked);
    }

    public void SetData(ItemConfigData itemConfigData, Action<FlipIconTemplate> selectAction = null)
    {
        ConfigData = itemConfigData;
        SelectActionEvent = selectAction;
        ResourceManager.Instance.ResourceLoadItemIconSprite(itemConfigData.Icon, (Sprite sp) =>
        {
            // A later SetData may have replaced the config before this load finished, so the late
            // sprite is dropped.
            if (ConfigData != itemConfigData)
            {
                return;
            }
            Icon.sprite = sp;
            Icon.enabled = true;
        });

        UpdateFlipIconState();
    }

    /// <summary>
    /// Replaces only the click callback and leaves the config and icon untouched;
    /// FlipIconPanelTemplate uses it to route every icon to its shared handler.
    /// </summary>
    public void SetSelectAction(Action<FlipIconTemplate> selectAction)
    {
        SelectActionEvent = selectAction;
    }

    public void UpdateFlipIconState()
    {
        // An item that is missing from the player's package counts as locked.
        bool iconUnLock = false;
        if (PlayerManager.Instance.Me.PlayerPackageIDToItem.ContainsKey(ConfigData.ID))
        {
            iconUnLock = (PlayerManager.Instance.Me.PlayerPackageIDToItem[ConfigData.ID] as FlipIconItemData).IsUnlock;
        }
        IconLockFlag.SetActive(!iconUnLock);
        BtnLockFlag.SetActive(!iconUnLock);
    }

    private void SelectBtnClicked()
    {
        if (ConfigData == null)
        {
            return;
        }
        SelectActionEvent?.Invoke(this);
    }

    public void Select()
    {
        SelectFlag.SetActive(true);
    }

    public void UnSelect()
    {
        SelectFlag.SetActive(false);
    }
}
