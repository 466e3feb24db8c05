/*
 * Shows one card-back choice. SetData stores the item config and a click callback, starts an
 * asynchronous icon load and sets the lock overlays from the player's package. A click passes this
 * card to the callback, and the owner marks the choice with Select or UnSelect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FlipCardTemplate : MonoBehaviour
{
    public GameObject IconLockFlag;
    public GameObject BtnLockFlag;
    public Image Icon;
    public GameObject SelectFlag;
    public Button SelectBtn;

    public ItemConfigData ConfigData { get; private set; }
    public Action<FlipCardTemplate> SelectActionEvent;

    private void Awake()
    {
        SelectBtn.onClick.AddListener(SelectBtnClicked);
    }

    private void OnDestroy()
    {
        SelectBtn.onClick.RemoveListener(SelectBtnClicked);
    }

    public void SetData(ItemConfigData itemConfigData, Action<FlipCardTemplate> selectAction)
    {
        ConfigData = itemConfigData;
        SelectActionEvent = selectAction;
        ResourceManager.Instance.ResourceLoadItemIconSprite(itemConfigData.Icon, (Sprite sp) =>
        {
            // A later SetData may have replaced the config before this load finished, so the late
            // sprite is dropped to keep the icon matching the current item.
            if (ConfigData != itemConfigData)
            {
                return;
            }
            Icon.sprite = sp;
            Icon.enabled = true;
        });

        UpdateFlipCardState();
    }

    public void UpdateFlipCardState()
    {
        // An item that is missing from the player's package counts as locked, so both lock flags
        // show.
        bool iconUnLock = false;
        if (PlayerManager.Instance.Me.PlayerPackageIDToItem.ContainsKey(ConfigData.ID))
        {
            iconUnLock = (PlayerManager.Instance.Me.PlayerPackageIDToItem[ConfigData.ID] as FlipCardItemData).IsUnlock;
        }
        IconLockFlag.SetActive(!iconUnLock);
        BtnLockFlag.SetActive(!iconUnLock);
    }

    private void SelectBtnClicked()
    {
        // Clicks are ignored until SetData has given the card a config.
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
