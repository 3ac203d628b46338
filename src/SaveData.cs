/*
 * Holds all persistent game state and controls its binary form through ISerializable.
 * GetObjectData stores each field under a short key. The deserialization constructor reads the
 * keys back in separate try blocks, because SerializationInfo.GetValue throws for a missing key; a
 * file lacking a key gets defaults for that group only. A field survives a save and load only if
 * it appears in both methods, and others keep their initializer values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

[Serializable()]
public class SaveData : ISerializable {
    public float Version = 1;

    public bool CameraRotate = true;
    public bool Sfx = true;
    public bool Music = true;
    public int DialyRewardDay;
    public bool FasterTools = false;
    public bool VipBundle = false;
    public int InappsCount = 0;

    /// <summary>
    /// Added to ParkingSize while VipBundle is true.
    /// </summary>
    static int vipParking = 4;

    /// <summary>
    /// Holds the parking size without the VIP bonus, which ParkingSize adds or removes: with VIP, a
    /// stored 2 reads as 6, and setting 7 stores 3. Saving this raw value keeps the bonus from
    /// being stored twice.
    /// </summary>
    int parkingSize = 2;
    public int ParkingSize {
        get {
            return parkingSize + (VipBundle ? vipParking : 0);
        }
        set {
            parkingSize = value - (VipBundle ? vipParking : 0);
        }
    }


    public int Money = 50000;

    public int Gold = 100;
    public int ToolsLevel;
    public int RepairedCars;
    public int TutorialState;

    public bool[] colorsUnlocked = new bool[10];
    public int[] trophyAchieved = new int[20];
    public long[] trophyList = new long[20];
    public bool[] cardsList = new bool[20];

    public List<RepairOrderBrinenex> repairOrders = new List<RepairOrderBrinenex>();
    public UnitStorageBrinenex unitWarehouseStorage;

    public string Language = "English";
    public List<MapBarnLogic> MapBarns = new List<MapBarnLogic>();
    public DateTime LastBarnBuy = new DateTime();
    public DateTime DialyRewardDate = DateTime.Today;


    public SaveData () {

    }


    //Deserialize
    public SaveData(SerializationInfo info, StreamingContext context) {
        // These nine keys succeed or fail together: if any one is missing, all of them, including
        // those already read, return to the starting values in the catch.
        try {
            Version = (float)info.GetValue("m_version", typeof(float));

            CameraRotate = (bool)info.GetValue("m_camrot", typeof(bool));
            Sfx = (bool)info.GetValue("m_sfx", typeof(bool));
            Music = (bool)info.GetValue("m_music", typeof(bool));
            parkingSize = (int)info.GetValue("m_ps", typeof(int));
            Money = (int)info.GetValue("m_money", typeof(int));
            Gold = (int)info.GetValue("m_gold", typeof(int));
            ToolsLevel = (int)info.GetValue("m_tools", typeof(int));
            RepairedCars = (int)info.GetValue("m_cars", typeof(int));
        } catch (Exception) {
            CameraRotate = true;
            Version = 1f;
            Sfx = true;
            Music = true;
            // VipBundle is still false here because it is read later, so this stores 2 unchanged.
            ParkingSize = 2;
            Money = 50000;
            Gold = 100;
            ToolsLevel = 0;
            RepairedCars = 0;
        }

        // Keys added in later versions each fall back on their own, so an older save keeps the
        // rest.
        try {
            Language = (string)info.GetValue("m_lang", typeof(string));
        } catch (Exception) {
            Language = "English";
        }
        try {
            TutorialState = (int)info.GetValue("m_tutorial", typeof(int));
        } catch (Exception) {
            TutorialState = 0;
        }
        try {
            FasterTools = (bool)info.GetValue("m_f_tools", typeof(bool));
        } catch (Exception) {
            FasterTools = false;
        }
        try {
            VipBundle = (bool)info.GetValue("m_vip", typeof(bool));
        } catch (Exception) {
            VipBundle = false;
        }


		// Date and day are restored as a pair, so a missing day also resets the date to today.
		try {
			DialyRewardDate = (DateTime)info.GetValue("m_dialDate", typeof(DateTime));
			DialyRewardDay = (int)info.GetValue("m_dialDay", typeof(int));
		} catch (Exception) {
			DialyRewardDate = DateTime.Today;
			DialyRewardDay = 0;
		}

        try {
            repairOrders = (List<RepairOrderBrinenex>)info.GetValue("m_rep_o", typeof(List<RepairOrderBrinenex>));
        } catch (Exception) {
            repairOrders = new List<RepairOrderBrinenex>();
        }




        try {
            colorsUnlocked = (bool[])info.GetValue("m_colors", typeof(bool[]));
        } catch (Exception) {
            colorsUnlocked = new bool[20];
        }

        try {
            trophyAchieved = (int[])info.GetValue("m_trophyA", typeof(int[]));
            trophyList = (long[])info.GetValue("m_trophy", typeof(long[]));
            cardsList = (bool[])info.GetValue("m_cards", typeof(bool[]));
        } catch (Exception) {
            trophyAchieved = new int[20];
            trophyList = new long[20];
            cardsList = new bool[20];
        }

        // A stored null is replaced, so after any load the warehouse storage is non-null.
        try {
            unitWarehouseStorage = (UnitStorageBrinenex)info.GetValue("m_ws", typeof(UnitStorageBrinenex));
            if(unitWarehouseStorage == null) {
                unitWarehouseStorage = new UnitStorageBrinenex(UnitStorageType.WarehouseUnit);

            }
        } catch (Exception) {
            unitWarehouseStorage = new UnitStorageBrinenex(UnitStorageType.WarehouseUnit);
        }
        try {
            MapBarns = (List<MapBarnLogic>)info.GetValue("m_barns", typeof(List<MapBarnLogic>));
        } catch (Exception) {
            MapBarns = new List<MapBarnLogic>();
        }

        try {
            // A save without this key gets the current time, whereas a new SaveData starts at
            // DateTime's default value.
            LastBarnBuy = (DateTime)info.GetValue("m_lastBarn", typeof(DateTime));
        } catch (Exception) {
            LastBarnBuy = DateTime.Now;
        }


    }

    public bool isTutorialCompleted {
        get {
            // Tutorial state values of 50 and above count as complete.
            return TutorialState >= 50;
        }
    }
	  

    //Serialize
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
        // Save all items
        info.AddValue("m_version", Version);
        // Values are read back by key, not by position, so the order here does not matter.
        // Renaming a key makes older saves fall back to that group's defaults.
        info.AddValue("m_camrot", CameraRotate);
        info.AddValue("m_sfx", Sfx);
        info.AddValue("m_music", Music);
        info.AddValue("m_rep_o", repairOrders);
        info.AddValue("m_ws", unitWarehouseStorage);
        info.AddValue("m_ps", parkingSize);
        info.AddValue("m_money", Money);
        info.AddValue("m_gold", Gold);
        info.AddValue("m_tools", ToolsLevel);
        info.AddValue("m_cars", RepairedCars);
        info.AddValue("m_lang", Language);
        info.AddValue("m_tutorial", TutorialState);
        info.AddValue("m_barns", MapBarns);
        info.AddValue("m_lastBarn", LastBarnBuy);      
        info.AddValue("m_f_tools", FasterTools);
        info.AddValue("m_vip", VipBundle);
        info.AddValue("m_dialDate", DialyRewardDate);
        info.AddValue("m_dialDay", DialyRewardDay);
        info.AddValue("m_trophyA", trophyAchieved);
        info.AddValue("m_trophy", trophyList);
        info.AddValue("m_cards", cardsList);
        info.AddValue("m_colors", colorsUnlocked);
    }


    /// <summary>
    /// Only the version appears in the text.
    /// </summary>
    public override string ToString() {
        return String.Format(
            "SaveData: \n" + 
                "-Version: " + Version  + "\n"
        );

       
    }

}
