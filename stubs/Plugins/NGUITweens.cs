// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenScale, TweenTransform): run in Update over
// `duration`, tweenFactor from 0 to 1 (or back when reversed), then disable themselves and call their
// finished callbacks, as NGUI does.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	float mDirection = 1f;

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	public void PlayForward()
	{
		Play(1f);
	}

	public void PlayReverse()
	{
		Play(-1f);
	}

	void Play(float direction)
	{
		mDirection = direction;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		mFactor = mDirection < 0f ? 1f : 0f;
		OnUpdate(mFactor);
	}

	public void SetOnFinished(EventDelegate.Callback callback)
	{
		EventDelegate.Set(onFinished, callback);
	}

	public void AddOnFinished(EventDelegate.Callback callback)
	{
		EventDelegate.Add(onFinished, callback);
	}

	void Update()
	{
		// The factor moves linearly with Time.deltaTime, while NGUI's tweener by default ignores
		// time scale and shapes the factor through its animation curve.
		mFactor += (duration > 0f ? Time.deltaTime / duration : 1f) * mDirection;
		bool done = mDirection > 0f ? mFactor >= 1f : mFactor <= 0f;
		mFactor = Mathf.Clamp01(mFactor);
		OnUpdate(mFactor);
		if (done)
		{
			// Disabled first, so a callback may play the tween again.
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor)
	{
		float value = from + (to - from) * factor;
		UIWidget widget = GetComponent<UIWidget>();
		UIPanel panel = GetComponent<UIPanel>();
		if (widget != null)
		{
			widget.alpha = value;
		}
		else if (panel != null)
		{
			panel.alpha = value;
		}
		else if ((widget = GetComponentInChildren<UIWidget>()) != null)
		{
			widget.alpha = value;
		}
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}

public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	protected override void OnUpdate(float factor)
	{
		if (from != null && to != null)
		{
			transform.position = from.position * (1f - factor) + to.position * factor;
		}
	}
}
