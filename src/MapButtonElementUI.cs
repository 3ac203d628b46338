/*
 * Drives one barn button on the map. It shows the barn's sprite and a countdown to its end time,
 * refreshed once a second, and it hands the barn to the buy popup when clicked. SetUIElement must
 * be called before the first timed refresh, because Update reads the stored barn's EndTime.
 */
using System;
using UnityEngine;

public class MapButtonElementUI : MonoBehaviour
{

    MapBarnLogic mapBarnLogic;
    public UI2DSprite barnSprite;
    public UILabel timeLabel;
    private float dtTime;

    // Use this for initialization
    void Awake()
    {
      
    }

    // Update is called once per frame
    void Update()
    {
        // Accumulates frame time so the label is rebuilt at most once per second rather than every
        // frame.
        dtTime += Time.deltaTime;
        if (dtTime >= 1) {
            dtTime = 0f;
            TimeSpan dateDiff = mapBarnLogic.EndTime - DateTime.Now;
            if (dateDiff.TotalSeconds > 0)
            {
                // Shows the remaining span as HH:MM:SS, built from its Hours, Minutes and Seconds
                // parts; for example, 3725 seconds left shows 01:02:05.
                this.timeLabel.text = dateDiff.Hours.ToString("00") + ":" + dateDiff.Minutes.ToString("00") + ":" + dateDiff.Seconds.ToString("00");
            }
            else
            {
                // Once the end time has passed, a localized text replaces the countdown.
                this.timeLabel.text = Localization.Get("last_chance");
            }
        }
    }


    void OnEnable()
    {
        // Starting above the one-second threshold makes the first Update after enabling refresh
        // the label at once instead of after a second.
        dtTime =  2f;
    }

    public void SetUIElement(MapBarnLogic element) {

        this.mapBarnLogic = element;
        // The sprite key is "barn_" followed by the barn's sprite id, so id 3 looks up "barn_3".
        this.barnSprite.sprite2D = GameLogic.SpriteManager.GetSprite("barn_" + mapBarnLogic.barnSpriteId.ToString());
    }


    public void OnElementClick()
    {
        // Passes this element's barn to the map buy popup found through the UIManager singleton.
        MonoBehaviourSingleton<UIManager>.Instance.MapBuyPopupUI.GetComponent<UIMapBuyPopup>().SetMapBarnLogic(this.mapBarnLogic);
    }
}
