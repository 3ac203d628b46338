using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Preset structure to store read origin data
/// </summary>
[Serializable]
public class UnitDataPresetBrinenex
{
    /// <summary>
    /// Id of unit preset
    /// </summary>
    public int unitDataPresetId;

    /// <summary>
    /// Unit name for UI presentations
    /// </summary>
    public string unitName;

    /// <summary>
    /// Original sprite name for loading
    /// </summary>
    public string spriteName;

    /// <summary>
    /// Cached sprite
    /// </summary>
    public Sprite sprite;

    /// <summary>
    /// Price for buy
    /// </summary>
    public int price;

    /// <summary>
    /// Type for repair units
    /// </summary>
    public UnitType unitType;
    
    /// <summary>
    /// Types of engine on which this parts fits
    /// </summary>
    public List<EngineTypeBrinenex> engineType;
    
    /// <summary>
    /// Not read by any code here.
    /// </summary>
    public List<int> subIdCount = new List<int>();

    /// <summary>
    /// Non Zero value of this tool required to repair this unit.
    /// </summary>
    public int toolsRequired;
}
