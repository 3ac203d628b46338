// Stand-in for the NGUI UI library (widgets, buttons, toggles, bars, tables, grids, scroll views,
// EventDelegate, NGUITools, Localization). Nothing is drawn: widgets keep their values, and the
// rest does what NGUI does with them. Tweens are in NGUITweens.cs.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	readonly Callback mCallback;

	EventDelegate(Callback callback)
	{
		mCallback = callback;
	}

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	// Like NGUI, a callback already in the list is not added twice.
	public static void Add(List<EventDelegate> list, Callback callback)
	{
		foreach (EventDelegate del in list)
		{
			if (del.mCallback == callback)
			{
				return;
			}
		}
		list.Add(new EventDelegate(callback));
	}

	// Runs a copy of the list, so callbacks may change the list itself.
	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray())
		{
			del.mCallback();
		}
	}
}

public static class Localization
{
	static string mLanguage = "English";

	// As NGUI's, the language set is stored in PlayerPrefs under "Language".
	public static string language
	{
		get { return mLanguage; }
		set
		{
			mLanguage = value;
			PlayerPrefs.SetString("Language", value);
		}
	}

	// The game ships no translation tables, so a key's text is the key itself (NGUI's answer for a
	// missing key).
	public static string Get(string key)
	{
		return key;
	}
}

public static class NGUITools
{
	static AudioSource mSource;

	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		if (clip == null || volume <= 0.01f)
		{
			return null;
		}
		if (!mSource)
		{
			mSource = new GameObject("NGUI Sound").AddComponent<AudioSource>();
		}
		// The engine's AudioSource has no pitch, so pitch is not applied.
		mSource.clip = clip;
		mSource.volume = volume;
		mSource.Play();
		return mSource;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		Transform t = go.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		return go;
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (!comp)
		{
			comp = go.AddComponent<T>();
		}
		return comp;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go)
		{
			go.SetActive(state);
		}
	}
}

public class UIWidget : MonoBehaviour
{
	public Color color = new Color(1f, 1f, 1f, 1f);
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;
	float mFill = 1f;

	public float fillAmount
	{
		get { return mFill; }
		set { mFill = Mathf.Clamp01(value); }
	}
}

public class UIPanel : MonoBehaviour
{
	float mAlpha = 1f;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}
}

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Disabled
	}

	protected State mState = State.Normal;

	public void SetState(State state, bool instant)
	{
		mState = state;
	}
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// As NGUI: the component is enabled and its collider (when it has one) takes clicks.
	public bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			BoxCollider2D box = GetComponent<BoxCollider2D>();
			return box == null || box.enabled;
		}
	}

	// NGUI's click message: a tap on the button runs its onClick list.
	void OnClick()
	{
		if (isEnabled)
		{
			EventDelegate.Execute(onClick);
		}
	}
}

public class UIToggle : MonoBehaviour
{
	public bool value;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public void Set(bool state, bool notify)
	{
		value = state;
	}

	// NGUI's click message: a tap flips the value and runs the onChange list.
	void OnClick()
	{
		value = !value;
		EventDelegate.Execute(onChange);
	}
}

public class UIProgressBar : MonoBehaviour
{
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UIAnchor : MonoBehaviour
{
}

// Nothing is drawn, so laying out is only answering the request on the next frame, as NGUI does.
public class UITable : MonoBehaviour
{
	public bool repositionNow;

	void LateUpdate()
	{
		repositionNow = false;
	}
}

public class UIGrid : MonoBehaviour
{
	public bool repositionNow;

	public void Reposition()
	{
		repositionNow = false;
	}

	void Update()
	{
		if (repositionNow)
		{
			Reposition();
		}
	}
}

// The content's place is kept as NGUI's drag amount (0..1 on each axis); the bars show it.
public class UIScrollView : MonoBehaviour
{
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	Vector2 mAmount;

	public void ResetPosition()
	{
		mAmount = new Vector2(0f, 0f);
		UpdateScrollbars();
	}

	// The content follows the bars.
	public void UpdatePosition()
	{
		mAmount = new Vector2(horizontalScrollBar != null ? horizontalScrollBar.value : mAmount.x, verticalScrollBar != null ? verticalScrollBar.value : mAmount.y);
	}

	public void UpdateScrollbars()
	{
		if (horizontalScrollBar != null)
		{
			horizontalScrollBar.value = mAmount.x;
		}
		if (verticalScrollBar != null)
		{
			verticalScrollBar.value = mAmount.y;
		}
	}

	// Moves the content back within its bounds; true when it had to move.
	public bool RestrictWithinBounds(bool instant)
	{
		Vector2 inside = new Vector2(Mathf.Clamp01(mAmount.x), Mathf.Clamp01(mAmount.y));
		bool moved = inside.x != mAmount.x || inside.y != mAmount.y;
		mAmount = inside;
		UpdateScrollbars();
		return moved;
	}
}
