using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The back button (Escape). Open windows add a handler and remove it when they close; the back
/// key runs the newest handler, or OnBackWhileEmptyListeners when no window is listening.
/// </summary>
public class HardwareButtonService : ASingleton<HardwareButtonService>
{
    static readonly List<Action> listeners = new List<Action>();

    public event Action OnBackWhileEmptyListeners;

    /// <summary>
    /// True while some window listens for the back key, that is while a popup is open.
    /// </summary>
    internal static bool HasListeners
    {
        get { return listeners.Count > 0; }
    }

    public static void AddListener(Action listener)
    {
        listeners.Add(listener);
    }

    /// <summary>
    /// Removes the newest registration of the handler; a handler that is not registered is
    /// ignored.
    /// </summary>
    public static void RemoveListener(Action listener)
    {
        int index = listeners.LastIndexOf(listener);
        if (index >= 0)
        {
            listeners.RemoveAt(index);
        }
    }

    void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Escape))
        {
            return;
        }
        // The handler stays registered; a window removes it itself when it closes.
        if (listeners.Count > 0)
        {
            listeners[listeners.Count - 1]();
        }
        else if (OnBackWhileEmptyListeners != null)
        {
            OnBackWhileEmptyListeners();
        }
    }
}
