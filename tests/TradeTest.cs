// Shared steps of the trade tests (parking, selling, market, warehouse, tools, map, barns).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public abstract class TradeTest : GameTest
{
	protected const string Slots = "UI/Parking/scroll/Slots";

	// Opens the sale of the first parked car as the player does: parking, the car's order, Sell.
	protected void OpenSale()
	{
		Open("OnParking");
		Click(Slots + "/Slot(Clone)#0");
		Assert.True(Active("UI/RepairOrder"));
		Click("UI/RepairOrder/Buttons/Sell");
		Assert.True(Active("UI/SellCar"));
	}

	// A screen opened by the main button's UIManager method, after the loading fade.
	protected void Open(string uiManagerMethod)
	{
		Run("call UI " + uiManagerMethod);
		Run("frames 120");
	}

	// A button tapped (its NGUI OnClick), then frames for the loading fade it may start.
	protected void Click(string path, int frames = 120)
	{
		Run("call " + path + " OnClick");
		Run("frames " + frames);
	}

	// Paths of the active copies named `clone` under `parent` (list rows, barn buttons).
	protected static List<string> Rows(string parent, string clone)
	{
		Transform t = Commands.Find(parent).transform;
		List<string> rows = new List<string>();
		int n = 0;
		for (int i = 0; i < t.childCount; i++)
		{
			GameObject go = t.GetChild(i).gameObject;
			if (go.name == clone)
			{
				if (go.activeSelf)
				{
					rows.Add(parent + "/" + clone + "#" + n);
				}
				n++;
			}
		}
		return rows;
	}

	protected static string Row(string parent, string clone, string name)
	{
		return Rows(parent, clone).First(r => Text(r + "/elementName") == name);
	}
}
