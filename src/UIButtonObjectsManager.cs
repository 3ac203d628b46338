using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Very simplified way of activating or deactivating game objects. Drop it on a button or some other control.
/// </summary>

public class UIButtonObjectsManager : MonoBehaviour
{
    /// <summary>
    /// Objects that will be activated on click.
    /// Activation means SetActive(true) is called.
    /// </summary>

    public List<GameObject> activate;

    /// <summary>
    /// Objects that will be deactivated on click.
    /// Deactivation means SetActive(false) is called.
    /// </summary>

    public List<GameObject> deactivate;

	void Awake ()
    {
        UIButton button = GetComponent<UIButton>();
        if (button)
        {
            // Only works when the same object carries a UIButton; otherwise Execute is never
            // hooked up.
            EventDelegate.Add(button.onClick, Execute);
        }
    }

    public void Execute()
    {
        // Deactivations run first, so an object found in both lists ends up active.
        bool state = true;

        for (int i = 0; i < deactivate.Count; i++)
            Set(deactivate[i], !state);

        for (int i = 0; i < activate.Count; i++)
            Set(activate[i], state);
    }

	void Set (GameObject go, bool state)
    {
        // Null entries in either list are skipped.
        if (go != null)
		    NGUITools.SetActive(go, state);
    }
}
