/*
 * Trophy tile for one car id that shows the car's name and, if the saved cardsList marks the car
 * collected, its picture and a check mark; otherwise it shows the mystery sprite without the
 * check. SetCarId refills it at once, and OnEnable refills it on each showing, so newly collected
 * cars appear.
 */
using UnityEngine;

public class UITrophyCarElement : MonoBehaviour 
{
    public int carId = 0;
    public UI2DSprite carSprite;
    public UILabel carLabel;

    public GameObject checkOk;

    public Sprite mystery;

    public void SetCarId(int newcarId)
    {
        this.carId = newcarId;
        this.OnEnable();
    }


    void OnEnable()
    {
        CarDataPresetBrinenex cardata = GameLogic.CarListManager.GetCarDataPreset(carId);
        // With no preset for the id, the tile is left unchanged.
        if (cardata != null)
        {
            this.carLabel.text = cardata.name;
            if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.cardsList[carId])
            {
                // The file name is built from the id, e.g. id 7 loads "trophy_car7.png"; if it
                // does not load, the preset sprite is used.
                Sprite trophySprite = FileLoaderEditorHelper.LoadSpriteFromFile("trophy_car" + carId.ToString() + ".png");
                if (trophySprite != null)
                {
                    this.carSprite.sprite2D = trophySprite;

                }
                else
                {
                    this.carSprite.sprite2D = cardata.carSprite;
                }
                if (checkOk != null)
                {
                    this.checkOk.SetActive(true);
                }
            }
            else
            {
                if (checkOk != null)
                {
                    this.checkOk.SetActive(false);
                }
                this.carSprite.sprite2D = this.mystery;
            }
        }
    }
}
