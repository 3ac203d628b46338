/*
 * Shows one car offer inside the map buy popup: its sprite, name, win chance and bid price. It
 * forwards bid clicks to the owning UIMapBuyPopup and exposes scale and alpha tweens plus a
 * winning glow that the popup drives. SetCarValue must run before OnBidClick, because it stores
 * the parent popup that the click is sent to. The scale tween is fetched in Awake, while the alpha
 * tween is assigned in the inspector; StopScale looks both up again if either is missing.
 */
using UnityEngine;

public class MapBuyPopupCarUI : MonoBehaviour
{
    public UI2DSprite CarSprite;
    public UILabel carNameLabel;
    public UILabel winChanceLabel;
    public UILabel bidPriceLabel;
    public UIButton bidButton;
    /// <summary>
    /// Set only by SetCarValue; OnBidClick relies on it.
    /// </summary>
    private UIMapBuyPopup parrentPopup;
    private TweenScale tweenerScale;
    public TweenAlpha tweenerAlpha;
    [System.NonSerialized]
    public CarDataPresetBrinenex carDataPreset;

    public Color carColor;

    public UI2DSprite winningGlow;

    // Use this for initialization
    void Awake()
    {
        this.SetWinningGlow(false);
        tweenerScale = this.GetComponent<TweenScale>();
    }

    void OnEnable() {
        this.SetWinningGlow(false);
    }


    /// <summary>
    /// Fills every label from the preset and remembers both the preset and the parent popup;
    /// winChance 40 is shown as "40%".
    /// </summary>
    public void SetCarValue(CarDataPresetBrinenex car, int winChance, int bidPrice, UIMapBuyPopup mapBuiPopup)
    {
        this.carDataPreset = car;
        this.parrentPopup = mapBuiPopup;

        CarSprite.sprite2D = car.carSprite;
        carNameLabel.text = car.name;
        winChanceLabel.text = winChance.ToString() + "%";
        bidPriceLabel.text = bidPrice.ToString();
    }

    /// <summary>
    /// Updates only the two numeric labels, leaving the car, its sprite and the parent unchanged.
    /// </summary>
    public void SetWinChance(int winChance, int bidPrice) {
        winChanceLabel.text = winChance.ToString() + "%";
        bidPriceLabel.text = bidPrice.ToString();
    }

    public void OnBidClick() {
        parrentPopup.OnCarBid(this);
    }

    /// <summary>
    /// Both branches reset the glow's alpha to 0; the enabled branch also turns its TweenAlpha on
    /// so the glow can animate up from invisible.
    /// </summary>
    public void SetWinningGlow(bool isEnabled) {
        if (isEnabled)
        {
            this.winningGlow.GetComponent<TweenAlpha>().enabled = true;
            this.winningGlow.gameObject.SetActive(true);
            this.winningGlow.alpha = 0f;
        }
        else {
            this.winningGlow.GetComponent<TweenAlpha>().enabled = false;
            this.winningGlow.gameObject.SetActive(false);
            this.winningGlow.alpha = 0f;
        }
    }

    /// <summary>
    /// Starts both tweens from their halfway point (factor 0.5) rather than from the beginning.
    /// </summary>
    public void StartScale() {
        tweenerAlpha.enabled = true;
        tweenerAlpha.tweenFactor = 0.5f;
        tweenerAlpha.PlayForward();

        tweenerScale.enabled = true;
        tweenerScale.tweenFactor = 0.5f;
        tweenerScale.PlayForward();    
    }

    /// <summary>
    /// Replays both tweens from the start over the given duration, 0.5 seconds by default.
    /// </summary>
    public void PlayScale(float time = 0.5f)
    {
        tweenerAlpha.duration = time;
        tweenerAlpha.enabled = true;
        tweenerAlpha.ResetToBeginning();
        tweenerAlpha.PlayForward();
        tweenerScale.duration = time;
        tweenerScale.enabled = true;
        tweenerScale.ResetToBeginning();
        tweenerScale.PlayForward();
    }

    /// <summary>
    /// Reports progress of the scale tween only; the alpha tween is not consulted.
    /// </summary>
    public float GetTweenFactor() {
        return this.tweenerScale.tweenFactor;
    }

    /// <summary>
    /// In both branches the button's GameObject is deactivated while its state, component and
    /// collider change, then reactivated, so it ends active either way.
    /// </summary>
    public void EnableBid(bool enable = true) {
        if (enable)
        {
            this.bidButton.gameObject.SetActive(false);
            this.bidButton.enabled = true;
            this.bidButton.SetState(UIButtonColor.State.Normal, false);
            this.bidButton.GetComponent<BoxCollider2D>().enabled = true;
            this.bidButton.gameObject.SetActive(true);
        }
        else {
            this.bidButton.gameObject.SetActive(false);
            this.bidButton.SetState(UIButtonColor.State.Disabled, false);
            // Disabling the BoxCollider2D keeps the disabled button from receiving clicks.
            this.bidButton.GetComponent<BoxCollider2D>().enabled = false;
            this.bidButton.enabled = false;
            this.bidButton.gameObject.SetActive(true);
        }          
    }

    /// <summary>
    /// Looks up tweens again if a reference is missing, then stops both and restores unit scale.
    /// </summary>
    public void StopScale() {
        if (!this.tweenerScale)
        {
            this.tweenerScale = this.GetComponent<TweenScale>();
        }
        this.tweenerScale.enabled = false;
        if (!this.tweenerAlpha)
        {
            this.tweenerAlpha = this.GetComponent<TweenAlpha>();
        }
        this.tweenerAlpha.enabled = false;
        this.gameObject.transform.localScale = new Vector3(1, 1, 1);
        // The alpha is cleared on the UI2DSprite that sits on the alpha tween's GameObject.
        this.tweenerAlpha.gameObject.GetComponent<UI2DSprite>().alpha = 0f;
    }
}
