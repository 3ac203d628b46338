/*
 * Editor-side asset that keeps a list of unit presets and round-trips it to a CSV TextAsset.
 * Boolean fields work as inspector buttons: OnValidate finds a set flag, clears it and runs the
 * matching action (save, load, sprite reload, name search, listing or id renumbering). The CSV
 * grid is indexed column first and row second, with the header in row 0. Sprites are resolved by
 * name through a SpriteManager loaded from Resources, and engine types and sub-id counts are
 * stored as colon-joined cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu()]
public class UnitDataManagerBrinenex : ScriptableObject
{
    public TextAsset fileCSV;

    [Header("CSV")]
    public bool loadFromCsv = false;
    [Space]
    public bool saveToCsv = false;
    [Space]
    public bool reloadSprites = false;

    [Header("FINDING")]
    [Space]
    public string findSpriteName;
    public bool findBySpriteName;
    public string findUnitName;
    public bool findByUnitName;
    [Space]
    public bool showAll = false;
    public bool fixIds = false;

    [SerializeField]
    public List<UnitDataPresetBrinenex> unitDataPresetList = new List<UnitDataPresetBrinenex>();

    private void OnEnable()
    {
    }

    public UnitDataPresetBrinenex GetUnitDataPreset(int id)
    {
        // Returns the first preset with a matching id, or null if there is none. Ids are not kept
        // unique except by the fixIds action.
        return unitDataPresetList.Find((e) => e.unitDataPresetId == id);
    }

    public List<UnitDataPresetBrinenex> AllUnitDataPresetsForRepairList(EngineTypeBrinenex engType, int maxTools)
    {
        // A preset qualifies when its engine list holds engType and it needs no more tools than
        // maxTools. For example, toolsRequired 3 is included for maxTools 3 but not for 2.
        return unitDataPresetList.FindAll((e) => e.engineType.Contains(engType) && e.toolsRequired <= maxTools);
    }

    public void LoadFromCSV(bool fromWWW)
    {
        if (fileCSV == null)
            return;
        var spriteManager = Resources.Load<SpriteManager>("SpritesManager");
        string[,] grid = FileLoaderEditorHelper.loadCSV(fileCSV, ",");
        // Dimension 1 is rows, so this count includes the header row.
        int rowCount = grid.GetUpperBound(1) + 1;
        // A header with a single data row also gives rowCount 2, so it is rejected too.
        if (rowCount <= 2)
        {
            Debug.LogError("Fail load from csv");
            return;
        }
        // Snapshot taken before the list is cleared, so sprites of existing presets can be reused
        // by matching id.
        var oldList = new List<UnitDataPresetBrinenex>(unitDataPresetList);
        var loadedList = new List<UnitDataPresetBrinenex>();
        // Starts at 1 to skip the header row.
        for (int i = 1; i < rowCount; i++)
        {
            UnitDataPresetBrinenex data = new UnitDataPresetBrinenex();
            // int.Parse and Enum.Parse throw on a malformed cell, which aborts the load before the
            // list is replaced, so it keeps every preset it had.
            data.unitDataPresetId = int.Parse(grid[0, i]);
            var oldPreset = oldList.Find((UnitDataPresetBrinenex p) => p.unitDataPresetId == data.unitDataPresetId);
            // Fallback used when the sprite name in the CSV cannot be resolved, which keeps a
            // sprite assigned by hand in the inspector.
            Sprite defaultSprite = oldPreset != null ? oldPreset.sprite : null;
            data.unitName = grid[1, i];
            data.spriteName = grid[2, i];
            data.sprite = spriteManager.GetSprite(grid[2, i]);
            if (data.sprite == null)
            {
                data.sprite = defaultSprite;
            }
            data.price = int.Parse(grid[3, i]);
            // Negative prices are clamped, so "-5" loads as 0.
            if (data.price < 0)
            {
                data.price = 0;
            }
            data.unitType = (UnitType)Enum.Parse(typeof(UnitType), grid[4, i]);
            data.engineType = new List<EngineTypeBrinenex>();
            // "A:B" gives two engine types, "A::B" still gives two because empty entries are
            // dropped, and an empty cell gives an empty list.
            var strs = grid[5, i].Split(new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
            for(int j = 0; j < strs.Length; ++j)
            {
                var engType = (EngineTypeBrinenex) Enum.Parse(typeof(EngineTypeBrinenex), strs[j]);
                data.engineType.Add(engType);
            }
            data.toolsRequired = int.Parse(grid[6, i]);
            var values = grid[7, i].Split(new string[]{ ":" }, StringSplitOptions.RemoveEmptyEntries);
            for(int j = 0; j < values.Length; ++j)
            {
                int val = int.Parse(values[j]);
                // Adds to the list the new preset is created with, so subIdCount must be
                // initialised by UnitDataPresetBrinenex itself.
                data.subIdCount.Add(val);
            }
            loadedList.Add(data);
        }
        // Replaced in place only after every row has parsed.
        unitDataPresetList.Clear();
        unitDataPresetList.AddRange(loadedList);
        Debug.Log("Load Success");
    }

    void SaveToCSV()
    {
        if (fileCSV == null)
            return;
        var spriteManager = Resources.Load<SpriteManager>("SpritesManager");
        // Eight columns, and one row per preset plus the header.
        string[,] grid = new string[8, unitDataPresetList.Count + 1];
        grid[0, 0] = "ID";
        grid[1, 0] = "UNIT_NAME";
        grid[2, 0] = "SPRITE_NAME";
        grid[3, 0] = "PRICE";
        grid[4, 0] = "UNIT_TYPE";
        grid[5, 0] = "ENGINE_TYPES";
        grid[6, 0] = "TOOLS_REQUIRED";
        grid[7, 0] = "SUBIDS_COUNT";
        for (int i = 0; i < unitDataPresetList.Count; i++)
        {
            grid[0, i + 1] = unitDataPresetList[i].unitDataPresetId.ToString();
            grid[1, i + 1] = unitDataPresetList[i].unitName;
            var spr = unitDataPresetList[i].sprite;
            // When the preset has no sprite, it is looked up by name. spr stays null, so the
            // rename block below is skipped on this pass.
            if (spr == null)
            {
                unitDataPresetList[i].sprite = spriteManager.GetSprite(unitDataPresetList[i].spriteName);
            }
            // When both names exist and differ, a non-empty spriteName wins and renames the sprite
            // object. An empty spriteName takes the sprite's name instead.
            if (spr != null && spr.name != unitDataPresetList[i].spriteName)
            {
                if (!string.IsNullOrEmpty(unitDataPresetList[i].spriteName))
                {
                    spr.name = unitDataPresetList[i].spriteName;
                }
                else
                {
                    unitDataPresetList[i].spriteName = spr.name;
                }
            }
            // Prefers the sprite's name, including one just looked up, and falls back to the
            // stored spriteName.
            grid[2, i + 1] = unitDataPresetList[i].sprite ? unitDataPresetList[i].sprite.name : unitDataPresetList[i].spriteName;
            grid[3, i + 1] = unitDataPresetList[i].price.ToString();
            grid[4, i + 1] = unitDataPresetList[i].unitType.ToString();
            var engTypeStr = string.Empty;
            for(int j = 0; j < unitDataPresetList[i].engineType.Count; ++j)
            {
                // Joined with ":" and no trailing separator, matching the split in LoadFromCSV.
                // For example, [A, B] becomes "A:B".
                engTypeStr += unitDataPresetList[i].engineType[j].ToString();
                if (j < unitDataPresetList[i].engineType.Count - 1)
                {
                    engTypeStr += ":";
                }
            }
            grid[5, i + 1] = engTypeStr;
            grid[6, i + 1] = unitDataPresetList[i].toolsRequired.ToString();
            var subIdsStr = string.Empty;
            for(int j = 0; j < unitDataPresetList[i].subIdCount.Count; j++)
            {
                subIdsStr += unitDataPresetList[i].subIdCount[j].ToString();
                if (j < unitDataPresetList[i].subIdCount.Count - 1)
                {
                    subIdsStr += ":";
                }
            }
            grid[7, i + 1] = subIdsStr;
        }
        FileLoaderEditorHelper.saveCSV(grid, fileCSV, ",");
        Debug.Log("Save to csv Success");
    }

    /// <summary>
    /// Fills only presets whose sprite is null and leaves assigned sprites untouched.
    /// </summary>
    void ReloadSprites()
    {
        var spriteManager = Resources.Load<SpriteManager>("SpritesManager");
        for (int i = 0; i < unitDataPresetList.Count; i++)
        {
            var spr = unitDataPresetList[i].sprite;
            if (spr == null)
            {
                unitDataPresetList[i].sprite = spriteManager.GetSprite(unitDataPresetList[i].spriteName);
            }
        }
    }

    void OnValidate()
    {
        // Save is checked before load, so if both flags are set the current list is written and
        // then read back.
        if (saveToCsv)
        {
            saveToCsv = false;
            SaveToCSV();
        }
        if (loadFromCsv)
        {
            loadFromCsv = false;
            LoadFromCSV(false);
        }
        if (reloadSprites)
        {
            reloadSprites = false;
            ReloadSprites();
        }
        if (findBySpriteName)
        {
            findBySpriteName = false;
            FindWithSprName(findSpriteName);
        }
        if (findByUnitName)
        {
            findByUnitName = false;
            FindWithUnitName(findUnitName);
        }
        if (showAll)
        {
            showAll = false;
            for(int i = 0; i < unitDataPresetList.Count; ++i)
            {
                var upd = unitDataPresetList[i];
                Debug.Log("index: " + i + " name: " + upd.unitName);
            }
        }
        if (fixIds)
        {
            fixIds = false;
            // Renumbers ids to list positions, so three presets become 0, 1 and 2. Ids that were
            // previously saved or looked up then refer to different presets.
            for(int i = 0; i < unitDataPresetList.Count; ++i)
            {
                var upd = unitDataPresetList[i];
                upd.unitDataPresetId = i;
            }
        }
    }

    void FindWithSprName(string name)
    {
        // Case-insensitive substring match done by lowercasing both sides. The logged index is the
        // position in the full preset list.
        var updList = unitDataPresetList.FindAll((UnitDataPresetBrinenex p) => p.spriteName.ToLower().Contains(name.ToLower()));
        foreach(var v in updList)
        {
            var index = unitDataPresetList.IndexOf(v);
            Debug.Log("index: " + index + " " + v.spriteName);
        }
    }

    void FindWithUnitName(string name)
    {
        var updList = unitDataPresetList.FindAll((UnitDataPresetBrinenex p) => p.unitName.ToLower().Contains(name.ToLower()));
        foreach(var v in updList)
        {
            var index = unitDataPresetList.IndexOf(v);
            Debug.Log("index: " + index + " " + v.unitName);
        }
    }
}
