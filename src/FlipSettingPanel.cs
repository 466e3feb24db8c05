/*
 * Builds the flip settings lists each time the panel opens: one card template per flip-card item
 * config, and for each icon group in FlipIconRejectIDToItemDict one FlipIconPanelTemplate filled
 * with icon templates. The card selection is tracked here in currentSelectFlipCard, while each
 * icon group's selection is kept by its own panel template and reported through a local
 * SelectAction closure. Accepted choices go straight to the player through
 * SetCurrentSelectFlipCard and SetCurrentSelectFlipIcon, and a locked item (BtnLockFlag active) is
 * refused.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings panel: picks the card back and one icon of each icon group among those the player owns.
/// </summary>
public class FlipSettingPanel : UIBase
{
    public Transform FlipCardRoot;
    public FlipCardTemplate FlipCardTemplate;
    public Transform FlipIconRoot;
    public FlipIconPanelTemplate FlipIconPanelTemplate;
    public FlipIconTemplate FlipIconTemplate;
    public Button CloseBtn;

    /// <summary>
    /// Only one card shows as selected: FlipCardSelectAction unselects this template before
    /// replacing it.
    /// </summary>
    private FlipCardTemplate currentSelectFlipCard;

    public void Awake()
    {
        CloseBtn.onClick.AddListener(CloseBtnClicked);
    }

    public void OnDestroy()
    {
        CloseBtn.onClick.RemoveListener(CloseBtnClicked);
    }

    /// <summary>
    /// Templates are added without clearing FlipCardRoot or FlipIconRoot, which works because
    /// UIManager instantiates a fresh panel on every OpenUI.
    /// </summary>
    public override void Opening()
    {
        base.Opening();

        SetFlipCardData();
        foreach (var group in ConfigManager.Instance.FlipIconRejectIDToItemDict.Values)
        {
            SetFlipIconPanelData(group);
        }
    }

    private void SetFlipCardData()
    {
        foreach (var item in ConfigManager.Instance.ItemTypeConfigDataDict[ItemConst.ItemType.FlipCard])
        {
            // SetParent with false keeps the template's local layout values instead of its world
            // position.
            var cardTemplate = Instantiate(FlipCardTemplate.gameObject).GetComponent<FlipCardTemplate>();
            cardTemplate.transform.SetParent(FlipCardRoot, false);
            cardTemplate.SetData(item, FlipCardSelectAction);
            if (item.ID == PlayerManager.Instance.Me.CurrentFlipCard)
            {
                currentSelectFlipCard = cardTemplate;
                cardTemplate.Select();
            }
        }
    }

    private void SetFlipIconPanelData(List<ItemConfigData> group)
    {
        var iconPanel = Instantiate(FlipIconPanelTemplate.gameObject).GetComponent<FlipIconPanelTemplate>();
        iconPanel.transform.SetParent(FlipIconRoot, false);
        var iconTemplates = new List<FlipIconTemplate>();
        FlipIconTemplate defaultSelectTemplate = null;
        foreach (var item in group)
        {
            var iconTemplate = Instantiate(FlipIconTemplate.gameObject).GetComponent<FlipIconTemplate>();
            iconTemplate.transform.SetParent(iconPanel.transform, false);
            iconTemplate.SetData(item);
            iconTemplates.Add(iconTemplate);
            // If several items of the group are in CurrentFlipIcons, the last one wins; if none
            // is, null is passed as the group's default.
            if (PlayerManager.Instance.Me.CurrentFlipIcons.Contains(item.ID))
            {
                defaultSelectTemplate = iconTemplate;
            }
        }

        // A local function, so each group's closure holds its own iconPanel and iconTemplates and
        // can pass itself back to SetData when undoing a selection.
        void SelectAction(FlipIconTemplate oldTemplate, FlipIconTemplate newTemplate)
        {
            // The group template has already moved its selection; a locked icon gives it back.
            if (newTemplate.BtnLockFlag.activeSelf)
            {
                iconPanel.SetData(iconTemplates, oldTemplate, SelectAction);
                newTemplate.UnSelect();
                return;
            }
            // oldTemplate is null when the group had nothing selected, so a null ID is passed as
            // the previous icon.
            PlayerManager.Instance.Me.SetCurrentSelectFlipIcon(oldTemplate?.ConfigData.ID, newTemplate.ConfigData.ID);
        }
        iconPanel.SetData(iconTemplates, defaultSelectTemplate, SelectAction);
    }

    private void FlipCardSelectAction(FlipCardTemplate flipCardTemplate)
    {
        // A locked card is ignored and the current selection stays.
        if (flipCardTemplate.BtnLockFlag.activeSelf)
        {
            return;
        }
        currentSelectFlipCard.UnSelect();
        currentSelectFlipCard = flipCardTemplate;
        currentSelectFlipCard.Select();
        PlayerManager.Instance.Me.SetCurrentSelectFlipCard(flipCardTemplate.ConfigData.ID);
    }

    private void CloseBtnClicked()
    {
        UIManager.Instance.CloseUI(this);
    }
}
