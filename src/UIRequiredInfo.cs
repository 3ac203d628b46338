/*
 * Shows a localized message and replays its alpha tween from the start on each call; OnClose hides
 * it.
 */
using UnityEngine;

public class UIRequiredInfo : MonoBehaviour {

	TweenAlpha tween;

	UILabel label;

	bool init = false;

	private void Awake()
	{
		Init ();
	}

	private void Init()
	{
		if (!init) {
			init = false;
			tween = GetComponentInChildren<TweenAlpha> (true);
			label = GetComponentInChildren<UILabel> (true);
		}
	}

	public void OnShowInfo(string text)
	{
		Init ();

		// The argument is a localization key, not display text.
		label.text = Localization.Get (text);

		gameObject.SetActive (true);


		tween.ResetToBeginning ();
		tween.enabled = true;
		tween.PlayForward ();
	}

	public void OnClose()
	{
		gameObject.SetActive (false);
	}
}
