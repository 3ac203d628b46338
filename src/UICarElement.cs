/*
 * Shows one selectable car in a custom-car list: sprite, name and a rarity label derived from the
 * car's chance. Cars whose level reaches the saved tools level are shown locked, with their button
 * and collider disabled and a tools overlay. Clicks are forwarded to the parent UIMapCustomCar, if
 * one was given.
 */
using UnityEngine;

public class UICarElement : MonoBehaviour
{
    public UI2DSprite CarSprite;
    public UILabel carNameLabel;
    public UILabel carRarity;
    public GameObject selectSprite;

    private int carId;
    private UIMapCustomCar mapCustomCar;

    public CarDataPresetBrinenex carDataPreset;

    public GameObject tools;


    public void SetCarValue(CarDataPresetBrinenex car, UIMapCustomCar parentCar = null)
    {
        this.carDataPreset = car;
        this.carId = car.carDataId;

        // A car is locked when its level is at or above ToolsLevel; with ToolsLevel 3, a level-3
        // car is locked and a level-2 car is not.
        if (carDataPreset.carLevel >= MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel)
        {
            GetComponentInChildren<UIButton>().SetState(UIButtonColor.State.Disabled, true);
            GetComponentInChildren<BoxCollider2D>().enabled = false;
            tools.SetActive(true);
            // Locked cars are tinted black at 30% alpha; unlocked ones are shown white at full
            // alpha.
            CarSprite.color = Color.black;
            CarSprite.alpha = 0.3f;
        }
        else {
            tools.SetActive(false);
            CarSprite.color = Color.white;
            CarSprite.alpha = 1f;
        }

        CarSprite.sprite2D = car.carSprite;
        carNameLabel.text = car.name;
        mapCustomCar = parentCar;

        if (selectSprite != null)
        {
            selectSprite.SetActive(false);
        }

        // Rarity bands by chance: below 25 is u_rare, 25 to 34 is rare, 35 to 54 is uncommon, and
        // 55 or more is common; a chance of 30 shows "rare".
        if (car.chance < 25)
        {
            carRarity.text = Localization.Get("u_rare");
        }
        else if (car.chance < 35)
        {
            carRarity.text = Localization.Get("rare");
        }
        else if (car.chance < 55)
        {
            carRarity.text = Localization.Get("uncommon");
        }
        else
        {
            carRarity.text = Localization.Get("common");
        }
            
    }

    public void OnClick() {
        // Without a parent, which is the default of SetCarValue, clicks do nothing.
        if (mapCustomCar != null)
        {
            mapCustomCar.SetCurrentSelected(this);
        }
    }
}
