/*
 * Keeps the editable list of car presets in a Unity asset and converts it to and from a CSV text
 * asset. Ticking saveToCsv or loadFromCsv in the inspector triggers OnValidate, which runs
 * SaveCarsToCSV or LoadCarsFromCSV. Both methods use the same eleven-column layout with a header
 * row. The lookup methods query carList by level or by ID.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class CarsDataListBrinenexSO : ScriptableObject {
    /// <summary>
    /// Inspector toggles used as buttons: OnValidate resets each one to false right after acting on
    /// it.
    /// </summary>
    public bool saveToCsv;
    public bool loadFromCsv;
    public TextAsset fileCSV;

    [SerializeField]
    public List<CarDataPresetBrinenex> carList;
    void OnEnable()
    {
    }

    public List<CarDataPresetBrinenex> GetCarDataPresetsByLevel(int level)
    {
        // Returns a new list, empty when no preset has that level. The presets in it are the same
        // objects as in carList.
        return carList.FindAll(e=> e.carLevel == level);
    }

    public CarDataPresetBrinenex GetCarDataPreset(int id)
    {
        // Returns the first preset with that ID, or null when none matches, so callers must handle
        // a missing ID.
        return carList.Find(e => e.carDataId == id);
    }

    public void LoadCarsFromCSV(bool fromWWW)
    {
        if(fileCSV == null)
        {
            return;
        }

        SpriteManager spriteManager = Resources.Load<SpriteManager>("SpritesManager");
        string[,] grid = FileLoaderEditorHelper.loadCSV(fileCSV, ","); // outer index is COLUMN, inner index is ROW
        // GetUpperBound(1) is the last row index, so a file with a header and three cars gives 4.
        // Row 0 is the header and is skipped because the loop starts at 1.
        int rowCount = grid.GetUpperBound(1) + 1;

        // Snapshot of the current presets, kept so that a car whose sprite name no longer resolves
        // keeps the sprite it had before.
        List<CarDataPresetBrinenex> oldCarList = new List<CarDataPresetBrinenex>(carList);
        // Rows are read into a new list, so a row that fails to parse leaves carList as it was.
        List<CarDataPresetBrinenex> loadedCarList = new List<CarDataPresetBrinenex>();

        for (int i = 1; i < rowCount; i++)
        {
            CarDataPresetBrinenex car = new CarDataPresetBrinenex();
            // Column 0 is the ID that links this row to its previous preset. int.Parse throws on
            // an empty or non-numeric cell.
            car.carDataId = int.Parse(grid[0, i]);
            CarDataPresetBrinenex oldCar = oldCarList.Find(p=> p.carDataId == car.carDataId);
            Sprite oldCarSprite = oldCar != null ? oldCar.carSprite : null;
            car.name = grid[1, i];
            car.carResourceName = grid[2, i];
            // Enum.Parse needs the exact member name, as SaveCarsToCSV writes it with ToString
            // (for example V8_OHV). An unknown name throws.
            car.engineType = (EngineTypeBrinenex)System.Enum.Parse(typeof(EngineTypeBrinenex), grid[3, i]);
            car.carSprite = spriteManager.GetSprite(grid[4,i]);
            // If the sprite named in column 4 yields null, the old preset's sprite is kept. A new
            // ID has no old preset, so its sprite stays null.
            if (car.carSprite == null)
            {
                car.carSprite = oldCarSprite;
            }
            // An empty column 5 falls back to the base sprite name plus _body: base mini_a gives
            // mini_a_body. Column 6 works the same way with _rust.
            if (grid[5, i].Length > 0)
            {
                car.carMaskSprite = spriteManager.GetSprite(grid[5, i]);
            }
            else
            {
                car.carMaskSprite = spriteManager.GetSprite(grid[4, i]+"_body");
            }
            
            if (grid[6, i].Length > 0)
            {
                car.carRustSprite = spriteManager.GetSprite(grid[6, i]);
            }
            else
            {
                car.carRustSprite = spriteManager.GetSprite(grid[4, i] + "_rust");
            }
            car.carLevel = int.Parse(grid[7, i]);
            car.chance = int.Parse(grid[8, i]);
            car.carBodyPrice = int.Parse(grid[9, i]);
            car.carEnginePartsPrice = int.Parse(grid[10, i]);
            loadedCarList.Add(car);
        }
        // The list is refilled in place rather than reassigned, so anything holding this list
        // reference sees the new contents.
        carList.Clear();
        carList.AddRange(loadedCarList);
        Debug.LogError("LOAD CAR_DATA TO CSV :OK");
    }

    void SaveCarsToCSV()
    {
        if (fileCSV == null)
        {
            return;
        }
        // The column count of 11 matches the header below. The car at index i goes into row i + 1
        // because row 0 holds the header.
        string[,] grid = new string[11, carList.Count+1];//lista + nag³ówek;
        //HEADER
        grid[0, 0] = "ID";
        grid[1, 0] = "CAR_NAME";
        grid[2, 0] = "RESOURCE";
        grid[3, 0] = "ENGIN_TYPE";
        grid[4, 0] = "MINI_CAR_SPRITE";
        grid[5, 0] = "CAR_MASK_SPRITE";
        grid[6, 0] = "CAR_RUST_SPRITE";
        grid[7, 0] = "CAR_LEVEL";
        grid[8, 0] = "CAR_CHANCE";
        grid[9, 0] = "CAR_PRICE";
        grid[10, 0] = "PARTS_PRICE";

        //CELLS
        for (int i = 0; i < carList.Count; i++)
        {
            grid[0, i + 1] = carList[i].carDataId.ToString();
            grid[1, i + 1] = carList[i].name;
            grid[2, i + 1] = carList[i].carResourceName;
            grid[3, i + 1] = carList[i].engineType.ToString();
            // Missing sprites are written as empty cells. On reload, empty mask and rust cells
            // resolve to the base name plus _body or _rust instead of staying null.
            if (carList[i].carSprite != null)
            {
                grid[4, i + 1] = carList[i].carSprite.name;
            }
            else
            {
                grid[4, i + 1] = string.Empty;
            }

            if (carList[i].carMaskSprite != null)
            {
                grid[5, i + 1] = carList[i].carMaskSprite.name;
            }
            else
            {
                grid[5, i + 1] = string.Empty;
            }
            if (carList[i].carRustSprite != null)
            {
                grid[6, i + 1] = carList[i].carRustSprite.name;
            }
            else
            {
                grid[6, i + 1] = string.Empty;
            }

            grid[7, i + 1] = carList[i].carLevel.ToString();
            grid[8, i + 1] = carList[i].chance.ToString();
            grid[9, i + 1] = carList[i].carBodyPrice.ToString();
            grid[10, i + 1] = carList[i].carEnginePartsPrice.ToString();
        }
        FileLoaderEditorHelper.saveCSV(grid, fileCSV, ",");
        Debug.LogError("SAVE CAR_DATA TO CSV :OK");
    }

    void OnValidate()
    {
        // Save is checked before load, so if both toggles are set at once the current list is
        // written out and then read straight back.
        if (saveToCsv)
        {
            saveToCsv = false;
            SaveCarsToCSV();
        }
        if (loadFromCsv)
        {
            loadFromCsv = false;
            LoadCarsFromCSV(false);
        }
    }
}
