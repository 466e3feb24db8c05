/*
 * Shows the text passed under "content" when it opens and closes itself through UIManager on
 * CloseBtn; UIManager.ShowMessage opens it on the Top layer.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the "content" text until CloseBtn is pressed.
/// </summary>
public class MessagePanel : UIBase
{
    public Text ContentText;
    public Button CloseBtn;

    void Awake()
    {
        CloseBtn.onClick.AddListener(CloseBtnClicked);
    }

    void OnDestroy()
    {
        CloseBtn.onClick.RemoveListener(CloseBtnClicked);
    }

    private void CloseBtnClicked()
    {
        UIManager.Instance.CloseUI(this);
    }

    public override void Opening()
    {
        base.Opening();
        ContentText.text = ParamDictionary["content"] as string;
    }
}
