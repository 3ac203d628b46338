/*
 * Shortly after start, if the screen orientation is known, limits auto-rotation to the two
 * landscape orientations; 0.1 seconds later it switches the screen to auto-rotation. If the
 * orientation is still unknown, the limits are left as they were.
 */
using UnityEngine;
using UnityEngine.UI;

public class RenridexAutorotation : MonoBehaviour
{
	private bool knownOrient = false;
  void Awake ()
  {

  }

  void Start ()
	{
    Invoke("Rotation",0.1f);
	}

	void Rotation()
	{
		if(!knownOrient)
		{
			Debug.Log("RenridexAutorotation:Update");
			if(Screen.orientation != ScreenOrientation.Unknown)
			{
				Screen.autorotateToPortrait = false;
				Screen.autorotateToPortraitUpsideDown = false;
				Screen.autorotateToLandscapeLeft = true;
				Screen.autorotateToLandscapeRight = true;
				knownOrient = true;
			}
		}
    Invoke("AutoRotation",0.1f);
	}

	void AutoRotation()
	{
    Debug.Log("RenridexAutorotation:OnDestroy");
    Screen.orientation = ScreenOrientation.AutoRotation;
	}
}
