/*
 * Top bar that compares money, gold and tools level each frame with the last shown values and
 * rewrites a label only when its value changed. A rise in money or gold plays that label's scale
 * tween and a sound, except on the first pass, while the cached value is still -1.
 */
using UnityEngine;

public class UITop : MonoBehaviour
{
	public UILabel Money;
    private TweenScale scaleMoney;
    private PlaySoundBRINENEX soundMoney;
    private PlaySoundBRINENEX soundPremium;
	public UILabel Gold;
    private TweenScale scaleGold;
	
	public UILabel Level;
	
	public UILabel Tools;

    void Awake()
    {
        this.scaleMoney = Money.gameObject.GetComponent<TweenScale>();
        this.soundMoney = Money.gameObject.GetComponent<PlaySoundBRINENEX>();
        this.soundPremium = Money.gameObject.GetComponent<PlaySoundBRINENEX>();
        this.scaleGold = Gold.gameObject.GetComponent<TweenScale>();
    }
    
	/// <summary>
	/// -1 marks "not shown yet": it forces the first write and skips the animation for it.
	/// </summary>
	private int money = -1;
	private int gold = -1;
	
	private int tools = -1;
	
	void Update()
	{
		if (money != MonoBehaviourSingleton<GameLogic>.Instance.Money)
		{
			// "N0" adds group separators and no decimals for the current culture, e.g. 12500
			// becomes "12,500" under en-US.
			Money.text = MonoBehaviourSingleton<GameLogic>.Instance.Money.ToString("N0");

            if (money < MonoBehaviourSingleton<GameLogic>.Instance.Money && this.scaleMoney != null && money > -1)
            {
                this.scaleMoney.enabled = true;
                this.scaleMoney.ResetToBeginning();
                this.scaleMoney.PlayForward();
                this.soundMoney.PlaySound();
            }

			money = MonoBehaviourSingleton<GameLogic>.Instance.Money;
		}
		if (gold != MonoBehaviourSingleton<GameLogic>.Instance.Gold)
		{
			Gold.text = MonoBehaviourSingleton<GameLogic>.Instance.Gold.ToString("N0");

            if (gold < MonoBehaviourSingleton<GameLogic>.Instance.Gold && this.scaleGold != null && gold > -1)
            {
                this.scaleGold.enabled = true;
                this.scaleGold.ResetToBeginning();
                this.scaleGold.PlayForward();
                this.soundPremium.PlaySound();
            }

			gold = MonoBehaviourSingleton<GameLogic>.Instance.Gold;
		}
		
		// The number shown is ToolsLevel + 1, e.g. a saved 2 shows 3.
		if (tools != MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel + 1)
		{
			tools = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.ToolsLevel + 1;
			Tools.text = tools.ToString();
		}
	}
}
