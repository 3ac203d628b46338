/*
 * Holds resource path prefixes and maps each engine type to its engine name string.
 */
using UnityEngine;

public class Declarations
{
    /// <summary>
    /// Prefix for car prefabs under Resources; SpawnCar joins it with a preset's resource name.
    /// </summary>
    public const string PATH_CARS = "Cars/";
    public const string PATH_ENGINES = "Engines/";

    public static string GetEngineName(EngineTypeBrinenex engineType)
    {
        switch (engineType)
        {
            // ALL and any value not listed map to an empty string; V8_4x4, for example, gives
            // Engine_V8_4x4.
            default:
            case EngineTypeBrinenex.ALL:
                return string.Empty;
            case EngineTypeBrinenex.R4:
                return "Engine_R4";
            case EngineTypeBrinenex.R6:
                return "Engine_R6";
            case EngineTypeBrinenex.V8_OHV:
                return "Engine_V8_OHV";
            case EngineTypeBrinenex.V8:
                return "Engine_V8";
            case EngineTypeBrinenex.R4_RWD:
                return "Engine_R4_RWD";
            case EngineTypeBrinenex.V8_4x4:
                return "Engine_V8_4x4";
            case EngineTypeBrinenex.R6_4x4:
                return "Engine_R6_4x4";
        }
    }

}
