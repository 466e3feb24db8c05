/*
 * Holds a panel's name, set through SetName, and a parameter dictionary, and declares empty
 * virtual lifecycle hooks that subclasses override while calling the base version.
 */
using System.Collections.Generic;
using UnityEngine;



public class UIBase : MonoBehaviour
{
    private string uiName;
    public string UIName
    {
        get
        {
            return uiName;
        }
    }
    public Dictionary<string, object> ParamDictionary;
    public virtual void Register()
    {
    }

    public virtual void Opening()
    {
    }

    public virtual void Open()
    {
    }

    public virtual void UnRegister()
    {
    }

    public virtual void Close()
    {
    }

    public void SetName(string uiName)
    {
        this.uiName = uiName;
    }
}
