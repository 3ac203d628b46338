/*
 * Generic base that gives each subclass T one shared instance. On first access the instance is
 * found in the scene, or else created on a new GameObject.
 */
using UnityEngine;

public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour 
{
    private static T _Instance;

    /// <summary>
    /// With allowCreation false, this returns the cached instance, possibly null, without searching
    /// or creating.
    /// </summary>
    public static T GetInstance(bool allowCreation = false)
    {
        if (allowCreation)
            return Instance;
        else
            return _Instance;
    }

    public static T Instance
    {
        get
        {
            // Unity treats a destroyed object as null here, so a destroyed instance is found again
            // or recreated.
            if (_Instance == null)
            {
                _Instance = (T) FindObjectOfType(typeof (T));

                if (_Instance == null)
                    _Instance = new GameObject(typeof (T).Name).AddComponent<T>();
            }
            return _Instance;
        }
    }

    public virtual void Reset() { }
}
