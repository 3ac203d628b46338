using UnityEngine;

/// <summary>
/// ugly fix UI table and scroll view show blink fix
/// </summary>
public class UITweenAlpha : MonoBehaviour {

	/// <summary>
	///  Number of frames to wait before Show After Enable - usually two. not enought? +1 frame
	/// </summary>
	public int Frames = 2;
	[Header("+2 klatki na wyswietleniu Ramki. Eliminuje mryganie na table Ngui")]
	public bool SmothAlpha;
	private UIPanel panel;
	private UIWidget widget;
	private TweenAlpha alphaTween;
	UITable table;
	UIScrollView scroll;
	int fcount;
	bool isDirty;
	bool isHiding;
	// Use this for initialization
	void Awake () {
	Init();
	}
	void OnEnable()
	{
		isDirty = true;
		isHiding=false;
	}
	void OnDisable()
	{
		if (widget) widget.alpha = 0;
		if(panel) panel.alpha=0;
		fcount = 0;
		isDirty = false;
	}

	/// <summary>
	/// enable=true fades in and false hides; isHiding holds the inverse of enable, and Update hides
	/// when it is set. instant=true sets the counter past Frames and runs Update now, so the change
	/// applies in this call.
	/// </summary>
	public void SetEnabled(bool enable=true, bool instant=false)
	{
		enabled = true;
		isHiding = !enable;
		if(instant)
		{
			fcount = 99;
		}
		else
		{
			fcount = 0;
		}
		isDirty = true;
		if(instant)
		{
			Update();
		}
	}
	public void Init()
	{
		table = GetComponentInChildren<UITable>(true);

			scroll = GetComponentInChildren<UIScrollView>(true);
			panel = gameObject.GetComponent<UIPanel>();
			if (panel == null)
			{

				widget = NGUITools.AddMissingComponent<UIWidget>(gameObject);
				widget.alpha = 0;
			}
			else
			{
				panel.alpha = 0;
			}
		
	}
	// Update is called once per frame
	void Update () {
		if(isDirty)
		{
			// The table and scroll view are re-laid out on every waiting frame, not only on the
			// last.
			fcount += 1;
			if (table != null)
			{
				table.repositionNow = true;
			}

			if (scroll != null)
			{
				scroll.ResetPosition();
				scroll.UpdateScrollbars();
				// A value just above 0 rather than exactly 0, so the scroll bar moves to the top.
				scroll.verticalScrollBar.value = 0.0001f;
			}
			// With Frames = 2 the content becomes visible on the second Update after enabling.
			if(fcount>=Frames)
			{

				if (isHiding)
				{
					if (widget) widget.alpha = 0;
					if(panel) panel.alpha=0;
					fcount = 0;
				}
				else
				{
					if (widget) widget.alpha = 1;
					if(panel) panel.alpha=1;
				}
				isDirty = false;
			}

		}
	}

	public void Execute()
	{

	}
}
