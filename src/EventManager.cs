/*
 * Static event bus keyed by name. Handlers registered under the same name are combined into one
 * multicast delegate, and Fire invokes them all with an optional payload; firing a name that has
 * no entry does nothing.
 */
using System;
using System.Collections.Generic;

public static class EventManager
{
    private static Dictionary<string, EventHandler> handlerDict = new Dictionary<string, EventHandler>();
    public static void Register(string eventName, EventHandler eventHandler)
    {
        if(eventHandler == null)
        {
            return;
        }
        if (!handlerDict.ContainsKey(eventName))
        {
            // The null entry lets the += below start a new delegate chain.
            handlerDict.Add(eventName, null);
        }
        handlerDict[eventName] += eventHandler;
    }

    /// <summary>
    /// Drops every handler for the name at once.
    /// </summary>
    public static void UnRegister(string eventName)
    {
        if (handlerDict.ContainsKey(eventName))
        {
            handlerDict.Remove(eventName);
        }
    }

    public static void UnRegister(string eventName, EventHandler eventHandler)
    {
        if (handlerDict.ContainsKey(eventName))
        {
            // Removing the last handler leaves a null entry, which Fire skips through ?.Invoke.
            handlerDict[eventName] -= eventHandler;
        }
    }

    public static void Clear()
    {
        handlerDict.Clear();
    }

    public static void Fire(string eventName, IEventData data)
    {
        if (handlerDict.ContainsKey(eventName))
        {
            handlerDict[eventName]?.Invoke(data);
        }
    }

    public static void Fire(string eventName)
    {
        Fire(eventName, null);
    }
}
