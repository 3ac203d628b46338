/*
 * Shows one tool item. SetToolsState turns on exactly one of the done, price and locked markers
 * (the locked marker is optional) and greys the icon when locked; SetToolsPrice writes the cost as
 * gold or dollars.
 */
using UnityEngine;

public class UIToolsElement: MonoBehaviour
{
    public GameObject doneObj;
    public GameObject priceObj;
    public GameObject lockedObj;
    public UILabel CostPrice;
	public UI2DSprite sprite;
    public void SetToolsState(ToolsEnum toolsState)
    {
        doneObj.SetActive(toolsState == ToolsEnum.ToolsDone);
        priceObj.SetActive(toolsState == ToolsEnum.ToolsPrice);

        if (lockedObj != null)
        {
            lockedObj.SetActive(toolsState == ToolsEnum.ToolsLocked);
        }

        if (toolsState == ToolsEnum.ToolsLocked)
        {
            // A locked icon is tinted dark grey at full opacity; any other state restores white.
            sprite.color = new Color(0.3f, 0.3f, 0.3f, 1);
        }
        else
        {
            sprite.color = Color.white;
        }
    }

    public void SetToolsPrice(int money, bool isGold = false)
    {
        if (isGold)
        {
            CostPrice.text = money.ToString("###") + " G";
        }
        else
        {
            // Dollar prices use a custom pattern with literal spaces between three-digit groups.
            CostPrice.text = money.ToString("### ### ### ###") + " $";
        }
    }
}
