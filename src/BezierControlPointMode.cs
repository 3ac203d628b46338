/*
 * Names three modes, Free, Aligned and Mirrored, for Bezier control points.
 */
using UnityEngine;

public enum BezierControlPointMode
{
	Free,
	Aligned,
	Mirrored
}
