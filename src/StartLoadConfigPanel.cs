/*
 * Shows config loading progress as a fill bar driven by named events. Register subscribes four
 * handlers and UnRegister removes the same four. The start event supplies the total count, and
 * each per-config event supplies the number loaded so far. The all-loaded event asks UIManager to
 * open StartPanel, with a callback that closes this panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;



public class StartLoadConfigPanel : UIBase
{
    public Image ProgressBar;

    private int allCount;
    private int currentCount;
    public override void Close()
    {
        base.Close();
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
        EventManager.Register("LoadConfigStartEvent", new EventHandler(LoadConfigStartEventHandler));
        EventManager.Register("LoadedOneConfigEvent", new EventHandler(LoadedOneConfigEventHandler));
        EventManager.Register("LoadConfigErrorEvent", new EventHandler(LoadConfigErrorEventHandler));
        EventManager.Register("LoadedAllConfigEvent", new EventHandler(LoadedAllConfigEventHandler));

    }

    public override void UnRegister()
    {
        // A new delegate built from the same instance method compares equal under C# delegate
        // equality to the one passed in Register.
        EventManager.UnRegister("LoadConfigStartEvent", new EventHandler(LoadConfigStartEventHandler));
        EventManager.UnRegister("LoadedOneConfigEvent", new EventHandler(LoadedOneConfigEventHandler));
        EventManager.UnRegister("LoadConfigErrorEvent", new EventHandler(LoadConfigErrorEventHandler));
        EventManager.UnRegister("LoadedAllConfigEvent", new EventHandler(LoadedAllConfigEventHandler));
        base.UnRegister();
    }

    private void LoadConfigStartEventHandler(IEventData data)
    {
        EventData<int> eventData = data as EventData<int>;
        allCount = eventData.Data;
        ProgressBar.fillAmount = 0;
    }

    private void LoadedOneConfigEventHandler(IEventData data)
    {
        EventData<int> eventData = data as EventData<int>;
        currentCount = eventData.Data;
        // The float cast avoids integer division; e.g. 3 of 12 loaded gives a fill of 0.25 rather
        // than 0.
        ProgressBar.fillAmount = (float)currentCount / allCount;
    }

    private void LoadedAllConfigEventHandler(IEventData data)
    {
        UIManager.Instance.OpenUI("StartPanel", null, () =>
        {
            UIManager.Instance.CloseUI(this);
        });

    }

    private void LoadConfigErrorEventHandler(IEventData data)
    {
    }
}
