/*
 * Builds the UI root once in Init, with one Canvas object per UILayer, then opens panels by
 * looking their name up in uiDatas. OpenUI instantiates a new copy on every call and runs SetName,
 * ParamDictionary, Register, Opening and Open in that order before the callback; CloseUI calls
 * UnRegister and Close, then destroys the object. Nothing stops one panel from being open twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens panels by name from their prefab "UI/" + name, each under the Canvas of its layer.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    private UIRoot uiRoot;
    private Dictionary<UILayer, Transform> layerDict;
    /// <summary>
    /// A name not listed here cannot be opened; OpenUI logs an error and returns.
    /// </summary>
    private List<UIData> uiDatas = new List<UIData>()
    {
        new UIData("StartLoadConfigPanel",  "UI/StartLoadConfigPanel",  UILayer.Normal),
        new UIData("StartPanel",            "UI/StartPanel",            UILayer.Normal),
        new UIData("LevelSelectPanel",      "UI/LevelSelectPanel",      UILayer.Normal),
        new UIData("PlayPanel",             "UI/PlayPanel",             UILayer.Normal),
        new UIData("GachaPanel",            "UI/GachaPanel",            UILayer.Normal),
        new UIData("ShopPanel",             "UI/ShopPanel",             UILayer.Normal),
        new UIData("PackagePanel",          "UI/PackagePanel",          UILayer.Popup),
        new UIData("FlipSettingPanel",      "UI/FlipSettingPanel",      UILayer.Popup),
        new UIData("ShowItemPanel",         "UI/ShowItemPanel",         UILayer.Popup),
        new UIData("MessagePanel",          "UI/MessagePanel",          UILayer.Top),
    };

    /// <summary>
    /// Must run before any OpenUI, since layerDict is only built here.
    /// </summary>
    public override void Init()
    {
        base.Init();
        GameObject uiRootObj = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/UIRoot"));
        UnityEngine.Object.DontDestroyOnLoad(uiRootObj);
        uiRoot = uiRootObj.GetComponent<UIRoot>();

        layerDict = new Dictionary<UILayer, Transform>();
        foreach (UILayer layer in Enum.GetValues(typeof(UILayer)))
        {
            GameObject layerObj = new GameObject(layer.ToString());
            layerObj.transform.SetParent(uiRoot.LayerRoot, false);
            // Each layer's Canvas sorts above the one before it.
            layerObj.AddComponent<Canvas>().sortingOrder = (int)layer * 10;
            layerDict.Add(layer, layerObj.transform);
        }
    }

    public void OpenUI(string uiName, Dictionary<string, object> param, Action callback = null)
    {
        UIData uiData = uiDatas.Find(data => data.UIName == uiName);
        if (uiData == null)
        {
            MDebug.LogError("UIManager Not Find UI " + uiName);
            return;
        }

        GameObject uiObj = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(uiData.UIPath), layerDict[uiData.Layer]);
        uiObj.name = uiName;
        UIBase ui = uiObj.GetComponent<UIBase>();
        ui.SetName(uiName);
        // Set before Opening, where panels read it; a null param becomes an empty dictionary, so
        // panels never see null.
        ui.ParamDictionary = param ?? new Dictionary<string, object>();
        ui.Register();
        ui.Opening();
        ui.Open();
        // The callback runs at once, after Open, so callers can close their own panel once the
        // next one is up.
        callback?.Invoke();
    }

    public void CloseUI(UIBase ui)
    {
        ui.UnRegister();
        ui.Close();
        // Unity destroys the object at the end of the frame, after UnRegister and Close have
        // already run.
        UnityEngine.Object.Destroy(ui.gameObject);
    }

    public void ShowMessage(string content)
    {
        OpenUI("MessagePanel", new Dictionary<string, object>() { { "content", content } });
    }
}
