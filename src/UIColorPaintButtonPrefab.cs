/*
 * Paint swatch button that shows a colour material and a price derived from the body colour type,
 * and on click pays the price in money and applies the colour through GameLogic. SetColorDisplay
 * must run first, because it sets the colour id and price that OnClick uses.
 */
using UnityEngine;

public class UIColorPaintButtonPrefab : MonoBehaviour
{
    public UILabel colorPriceLabel;
    private int colorPrice;
    private int colorId;

    public MeshRenderer colorObject;

    [SerializeField]
    public BodyColorType bodyColorType;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void SetColorDisplay(Material material, int colId, BodyColorType newbodyColorType = BodyColorType.Color_Basic)
    {
        this.colorObject.material = material;
        this.bodyColorType = newbodyColorType;
        this.colorId = colId;

        // The price is the enum's integer value times 15; a type with value 2 costs 30 and is
        // shown as "30 $" through the "00 $" format.
        int price = (int)newbodyColorType * 15;
        this.colorPrice = price;

        colorPriceLabel.text = price.ToString("00 $");
    }

    public void OnClick() {


        // With enough money, the price is deducted before SetBodyColorId receives the colour id
        // and price.
        if (MonoBehaviourSingleton<GameLogic>.Instance.Money >= this.colorPrice)
        {
            MonoBehaviourSingleton<GameLogic>.Instance.Money -= this.colorPrice;
            MonoBehaviourSingleton<GameLogic>.Instance.SetBodyColorId(this.colorId, this.colorPrice);
        }
        else {
            // Otherwise the gold-to-money popup is asked for the shortfall, with OnClick as the
            // retry.
            MonoBehaviourSingleton<UIManager>.Instance.GoldToMoneyPopupUI.ShowBuy(this.colorPrice - MonoBehaviourSingleton<GameLogic>.Instance.Money, this.OnClick);
        }
        
    }
}
