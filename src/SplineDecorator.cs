/*
 * On Awake, places frequency copies of every item along the spline at evenly spaced parameters.
 * Each copy optionally faces the spline direction and is parented to this object.
 */
using UnityEngine;

public class SplineDecorator : MonoBehaviour {
	
	public BezierSpline spline;
	
	public int frequency;

	public bool lookForward;

	public Transform[] items;

	private void Awake () {
		if (frequency <= 0 || items == null || items.Length == 0) {
			return;
		}
		
		// A looped spline divides 1 by the total count, and an open one by count-1 so that the
		// last copy lands at 1. For example, 2 items with frequency 2 on an open spline gives 1/3,
		// placing copies at 0, 1/3, 2/3 and 1.
		float stepSize = frequency * items.Length;

		if (spline.Loop || stepSize == 1f) {
			stepSize = 1f / stepSize;
		}
		else {
			stepSize = 1f / (stepSize - 1);
		}

		int placementIndex = 0;
		for (int i = 0; i < frequency; i++) {
			for (int j = 0; j < items.Length; j++) {
				Transform instance = Instantiate(items[j]);

				Vector3 position = spline.GetPoint(placementIndex*stepSize);
				instance.transform.localPosition = position;

				if (lookForward)
					instance.transform.LookAt(position + spline.GetDirection(placementIndex*stepSize));

				instance.transform.parent = transform;

				placementIndex++;
			}
		}
	}
}
