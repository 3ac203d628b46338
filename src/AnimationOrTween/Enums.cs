namespace AnimationOrTween
{
	/// <summary>
	/// All the possible trigger conditions for tween event notification.
	/// </summary>

	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}

	/// <summary>
	/// What value to initialize the UI tweens to when playback starts.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Reverse and Forward carry opposite signs, with Toggle at zero.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// What to do when the tween value reaches the end of the tweening sequence.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Values match Direction: −1 after Reverse, 1 after Forward, 0 for neither.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// What to do if the object is disabled by the time the tween is supposed to start.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
		IgnoreDisabledState,
	}
}
