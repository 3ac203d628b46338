/*
 * Owns the single SaveData for the game and keeps it in one file under
 * Application.persistentDataPath, loaded in Awake and written through EasySerializer. Callers can
 * write at once with Save, or set the static saveOnNextFrame flag so that Update writes once on
 * its next frame, merging several requests into one write.
 */
using UnityEngine;




public class PersistenceData : MonoBehaviourSingleton<PersistenceData>
{
	public static string SaveName = "CMS17_SAVE.dat";
	[HideInInspector]
	public SaveData SaveData;
	[HideInInspector]
	public string PreloadScene = string.Empty;
	private static bool _saveOnNextFrame = false;
	[System.NonSerialized]
	public bool wasLoaded = false;

    public static string GetPath() {
        return Application.persistentDataPath + "/";
    }

	public static bool FileExists(string filename)
	{
        return System.IO.File.Exists(GetPath() + filename);
	}


	public static bool saveOnNextFrame
	{
		get
		{
			return _saveOnNextFrame;
		}
		set
		{
			_saveOnNextFrame = value;
		}
	}

	void Awake()
	{
		// Only the singleton instance sets up and loads, and wasLoaded stops a second load from
		// replacing data already in memory.
		if (MonoBehaviourSingleton<PersistenceData>.Instance == this) 
		{
            gameObject.name = "PersistenceData";
			System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
            if (wasLoaded == false)
            {
                // A fresh SaveData comes first so that, when no file exists, Load keeps these
                // defaults.
                SaveData = new SaveData();
                Load();
            }
		}     
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		if(saveOnNextFrame)
		{
			saveOnNextFrame = false;
			Save();
		}
	}

	
	[ContextMenu("Save")]
	public void Save()
	{
        EasySerializer.SerializeObjectToFile(SaveData, GetPath() + SaveName);
		Debug.Log("Save");
	}
	[ContextMenu("Load")]
	public void Load()
	{
        var loadedData = (SaveData)EasySerializer.DeserializeObjectFromFile(GetPath() + SaveName);

        // Null means there is no save file; the defaults are kept, given a warehouse storage, and
        // written so a file exists from then on.
        if (loadedData != null)
        {
            SaveData = loadedData;		
			Debug.Log("SaveData Loaded");
		}
		else
		{
			Debug.Log("Create New SaveData - set default save variables");
			if(SaveData.unitWarehouseStorage == null) {
				SaveData.unitWarehouseStorage = new UnitStorageBrinenex(UnitStorageType.WarehouseUnit);

			}

			Save();
		}
        wasLoaded = true;
	}

	[ContextMenu("ResetSave")]
	public void ResetSave()
	{
		SaveData = new SaveData();
		Save();

	}
	public static void DeleteSave()
	{
		if (!FileExists(SaveName))
		{
			Debug.Log("NO FILE, cant delete: " + GetPath() + SaveName);
			return;
		}
        // Only the file is removed; the loaded SaveData stays in memory, and the next Save writes
        // it back.
        System.IO.File.Delete(GetPath() + SaveName);
		Debug.Log("DELETED: " + GetPath() + SaveName);
	}
	
	public static void ShowSavePath()
	{
        Debug.Log("SAVE PATH: " + GetPath() + SaveName);
	}
	public static void CheckSaveExists()
	{
		if(FileExists(SaveName))
			Debug.Log("Exists: SAVE PATH: " + GetPath() + SaveName);
		else
            Debug.Log("No Save at PATH: " + GetPath());
	}
    public static void ClearPlayerPrefs() {
        // This also clears the Language and GP_LOGIN keys that other classes read.
        PlayerPrefs.DeleteAll();
    } 
}
