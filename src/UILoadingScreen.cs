/*
 * Fading overlay that runs a queued action while the screen is fully covered. SetEnabled starts
 * one fade at a time and queues actions. FadeAction fades in, invokes all queued actions, then
 * fades out and clears the queue. Calls made after the midpoint run their action at once.
 */
using System;
using System.Collections;
using UnityEngine;

public class UILoadingScreen : MonoBehaviour
{
	public bool SmothAlpha;

	private UIPanel panel;

	private UILabel label;

	private bool isLoading;

	private bool isInit;

	private Action EnableAction;

	private bool EnableActionIsDone;

	private void Awake()
	{
		Init();
	}

	public void Init()
	{
		if (!isInit)
		{
			isInit = true;
			panel = base.gameObject.GetComponent<UIPanel>();
			label = base.gameObject.GetComponentInChildren<UILabel>();
			panel.alpha = 0f;
			isLoading = false;
		}
	}

	private void Update()
	{
	}

	public bool IsLoadingNow()
	{
		return isLoading;
	}

	/// <summary>
	/// While a fade is running, a second call only adds its action to the queue.
	/// </summary>
	public void SetEnabled(Action runAction = null, bool enableLoading = true)
	{
		Init();
		if (!isLoading)
		{
			label.gameObject.SetActive(enableLoading);
			base.gameObject.SetActive(true);
			base.enabled = true;
			isLoading = true;
			EnableActionIsDone = false;
			StopCoroutine("FadeAction");
			StartCoroutine("FadeAction");
		}
		if (!EnableActionIsDone)
		{
			// Removing first keeps the same delegate from being queued twice.
			EnableAction -= runAction;
			EnableAction += runAction;
		}
		else if (runAction != null)
		{
			runAction();
		}
	}

	private IEnumerator FadeAction()
	{
		float delta = Time.deltaTime;
		// The frame step is computed once and clamped. At 0.016 the fade-in takes about 13 frames
		// (0.08 per frame) and the fade-out about 21 frames (0.048 per frame).
		delta = Mathf.Clamp(delta, 0.016f, 0.04f);
		yield return new WaitForEndOfFrame();
		while (panel.alpha < 1f)
		{
			panel.alpha += 5f * delta;
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		// The flag is set before invoking, so a SetEnabled call from inside an action runs at
		// once.
		EnableActionIsDone = true;
		if (EnableAction != null)
		{
			EnableAction();
		}
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		while (panel.alpha > 0f)
		{
			panel.alpha -= 3f * delta;
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
		// After this, SetEnabled will start a new fade.
		isLoading = false;
		EnableAction = null;
		yield return null;
	}
}
