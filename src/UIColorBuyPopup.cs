/*
 * Popup for buying a paint colour set with gold. ShowBuyColorSet opens it, records the colour
 * type, shows its cost and how many paints it adds, and stores an optional callback. OnBuyColorSet
 * unlocks the set and charges gold, or sends the player to the in-app popup with itself as the
 * retry. Closing always drops the stored callback.
 */
using UnityEngine;

public class UIColorBuyPopup : MonoBehaviour
{

    public UILabel costLabel;
    public UILabel colorCountLabel;

    public System.Action clickyAction;

    private int colorId;

    public GameObject[] ColorsSprites;

    public void ShowBuyColorSet(int colorType, System.Action action = null)
    {
        this.gameObject.SetActive(true);

        this.colorId = colorType;
        this.costLabel.text = GameLogic.GameLogicManager.ColorTypesCosts[this.colorId].ToString();

        // The paint count is the width of the type's band in PaintTypeRange, from index
        // colorType+1 to colorType+2; colour type 0 uses entries 2 and 1, so the array needs at
        // least colorType+3 entries.
        int count = GameLogic.GameLogicManager.PaintTypeRange[this.colorId + 2] -
            GameLogic.GameLogicManager.PaintTypeRange[this.colorId + 1];

        this.colorCountLabel.text = "+" + count.ToString() + " " + Localization.Get("paint_count");

        this.clickyAction = action;
        // Only the sprite whose index equals the colour type is shown.
        for (int i = 0; i < ColorsSprites.Length; i++)
        {
            ColorsSprites[i].SetActive(i == this.colorId);
        }
    }

    public void OnEnable() {
        HardwareButtonService.AddListener(OnClose);
    }

    public void OnDisable() {
        HardwareButtonService.RemoveListener(OnClose);
    }

    public void OnBuyColorSet()
    {
        // Unlocks the set before deducting gold, then runs the callback and closes the popup.
        if (MonoBehaviourSingleton<GameLogic>.Instance.Gold >= GameLogic.GameLogicManager.ColorTypesCosts[this.colorId])
        {
            MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.colorsUnlocked[this.colorId] = true;

            MonoBehaviourSingleton<GameLogic>.Instance.Gold -= GameLogic.GameLogicManager.ColorTypesCosts[this.colorId];

            if (clickyAction != null)
            {
                clickyAction.Invoke();
            }
            this.OnClose();
        }
        else
        {
            // When gold is short, the popup stays open and the in-app popup calls this method
            // again as its retry.
            MonoBehaviourSingleton<UIManager>.Instance.ShowInAppPopup(this.OnBuyColorSet);
            return;
        }
    }

    public void OnClose()
    {
        // Clearing the callback keeps a stale action from firing on a later purchase.
        this.clickyAction = null;
        this.gameObject.SetActive(false);
    }
}
