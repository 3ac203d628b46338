using System;

/// <summary>
/// Structure for declaring unit
/// </summary>
[Serializable]
    public class UnitDataBrinenex
    {
#region Private Fields

        /// <summary>
        /// Cache for preset id
        /// </summary>
        [NonSerialized]
        private UnitDataPresetBrinenex _unitDataPreset;

#endregion Private Fields

        /// <summary>
        /// Localized part name
        /// </summary>
        public string LocalizedName;

        /// <summary>
        /// Default unit Id
        /// </summary>
        public int unitDataId;

        /// <summary>
        /// Identify specific sub-theme
        /// used in repair sim engines
        /// default = 0
        /// </summary>
        public int unitSubId;

        /// <summary>
        /// Status of part [0:100]
        /// </summary>
        public int unitStatus;

#region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public UnitDataBrinenex(int presetId, int subId)
        {
            UnitDataManagerBrinenex udm = GameLogic.UnitDataManager;
            // Without a manager no preset is set, so the name below is read through the lazy
            // getter, which may still be null.
            if (udm != null)
            {
                unitDataPreset = udm.GetUnitDataPreset(presetId);
                if(unitDataPreset!=null)
                    unitDataId = unitDataPreset.unitDataPresetId;
                else
                    UnityEngine.Debug.Log("No preset found with Id: " + presetId);
            }
            unitSubId = subId;
            // A missing preset, only logged above, leaves the name empty.
            ChangeLanguage();
            unitStatus = 100;
        }

        /// <summary>
        /// Constructor for declare bonus unit from unit init data
        /// </summary>
        /// <param name="unitDataPreset_"></param>
        /// <param name="subId"></param>
        public UnitDataBrinenex(UnitDataPresetBrinenex unitDataPreset_, int subId)
        {
            unitDataPreset = unitDataPreset_;
            unitDataId = unitDataPreset.unitDataPresetId;
            LocalizedName = Localization.Get(unitDataPreset.unitName);
            unitStatus = 100;
            unitSubId = subId;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="unitData_"></param>
        public UnitDataBrinenex(UnitDataBrinenex unitData_)
        {
            unitDataPreset = unitData_.unitDataPreset;
            // Falls back to a lookup by id when the source has no cached preset, as happens after
            // deserialization.
            if (unitDataPreset == null)
            {
                UnitDataManagerBrinenex udm = GameLogic.UnitDataManager;
                if (udm != null)
                {
                    unitDataPreset = udm.GetUnitDataPreset(unitData_.unitDataId);
                    if(unitDataPreset==null)
                    UnityEngine.Debug.Log("No preset found with Id: " + unitData_.unitDataId);
                }
            }
            unitDataId = unitData_.unitDataId;
            unitStatus = unitData_.unitStatus;
            unitSubId = unitData_.unitSubId;
            // The name stays empty when no preset can be found for the id.
            ChangeLanguage();
        }
#endregion Constructors

#region Properties
        public UnitDataPresetBrinenex unitDataPreset
        {
            get
            {
                // The preset is not serialized, so after loading it is fetched again on first
                // access and then cached.
                if (_unitDataPreset == null)
                {
                    UnitDataManagerBrinenex udm = GameLogic.UnitDataManager;
                    // Uses Unity's overloaded bool check, so a destroyed manager counts as
                    // missing.
                    if (udm)
                    {
                        _unitDataPreset = udm.GetUnitDataPreset(unitDataId);
                    }
                }
                return _unitDataPreset;
            }
            set
            {
                _unitDataPreset = value;
            }
        }

        /// <summary>
        /// upadte value for localized name preset when change language
        /// </summary>
        public void ChangeLanguage()
        {
            LocalizedName = unitDataPreset != null ? Localization.Get(unitDataPreset.unitName) : string.Empty;
        }

    public override string ToString()
    {
        // The name is added only when a preset resolves, so this is safe to log for units without
        // one.
        return "id:" + this.unitDataId + " subId:" + this.unitSubId + " status:" + this.unitStatus + (this.unitDataPreset != null ? " name: " + this.unitDataPreset.unitName : string.Empty);
    }


#endregion Properties
    }
