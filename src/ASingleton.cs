/*
 * Gives each subclass one shared instance of T that stays loaded across scene loads. The Instance
 * getter first reuses the cached value. Otherwise it adopts the first T found in the scene and
 * destroys the other copies at once. If none exists, it instantiates a prefab loaded from
 * Resources under T's type name. It returns null if no such prefab exists.
 */
using UnityEngine;

public abstract class ASingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    
    private static T _instance;

    public static T Instance
    {
        get
        {
            // Unity's overloaded == also treats a destroyed cached instance as null, so a
            // destroyed instance gets replaced.
            if (_instance == null)
            {
                var objects = FindObjectsOfType(typeof(T)) as T[];

                if (objects.Length > 0) // If an instance already exists set its cache.
                {
                    _instance = objects[0];
                    DontDestroyOnLoad(_instance.gameObject);
                }

                if (objects.Length > 1) // If multiple instances are created then nukes the rest.
                {
                    for (var i = 1; i < objects.Length; i++)
                    {
                        if (objects[i] != null)
                        {
                            DestroyImmediate(objects[i].gameObject);
                        }
                    }
                }
            }

            if (_instance == null)
            {
                var prefabTemplate = Resources.Load<T>(typeof(T).Name);

                if (prefabTemplate)
                {
                    _instance = Instantiate(prefabTemplate);
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }

            return _instance;
        }
    }

	protected virtual void Awake()
	{
		// If this copy lost the election inside Instance, it has already been DestroyImmediate'd
		// and compares equal to null, so the this != null check stops a second destroy.
		if(this != Instance && this != null)
		{
			DestroyImmediate(gameObject);
		}
	}

}
