/*
 * Holds one set of motion settings in static fields: the direction type, vector, delay, duration
 * and curve keys. Because the fields are static, OnCopy on any instance fills them and a later
 * OnPaste on any instance applies them to another UnitObjectBrinenex. OnClear resets an object to
 * fixed values.
 */
using UnityEngine;

[System.Serializable]
public class CopyPasteUnitObjectParams  {
	public bool copy;
	public bool paste;
	public bool clear;

	public static AxisDirType moveDirType;
	public static Vector3 moveVec = Vector3.up*0.25f;
	public static float delay = 0;
	public static float duration = 0.5f;
	public static Keyframe[] keys;
	/// <summary>
	/// Keeps OnPaste from writing anything before the first OnCopy. This class never sets it back
	/// to false, so every later paste reuses the most recent copy.
	/// </summary>
	public static bool isCopied = false;


	public void OnCopy(UnitObjectBrinenex obj){
		moveDirType = obj.moveDirType;
		moveVec = obj.moveVec;
		delay = obj.delay;
		duration = obj.duration;
		keys = obj.animationCurve.keys;
		isCopied = true;
	}

	public void OnPaste(UnitObjectBrinenex obj){
		if (isCopied) {
			obj.moveDirType = moveDirType;
			obj.moveVec = moveVec;
			obj.delay = delay;
			obj.duration = duration;
			obj.animationCurve.keys = keys;
		}
	}

	public void OnClear(UnitObjectBrinenex obj){
		obj.moveDirType = AxisDirType.Custom;
		obj.moveVec = Vector3.zero;
		obj.delay = 0;
		// Clearing sets the duration to 1.25, which differs from the 0.5 that the shared fields
		// start with.
		obj.duration = 1.25f;
		obj.animationCurve= AnimationCurve.EaseInOut (0f, 0f, 1f, 1f);
	}
}
