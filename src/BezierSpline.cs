using UnityEngine;

/// <summary>
/// Cubic Bezier curves joined end to end, with control points in local space: points 0 to 3 are
/// the first curve, 3 to 6 the second, and so on. GetPoint and GetDirection take t from 0 to 1
/// over the whole spline and answer in world space.
/// </summary>
public class BezierSpline : MonoBehaviour
{
    [SerializeField]
    private Vector3[] points;

    /// <summary>
    /// One mode per joint (points 0, 3, 6, ...), for the handles on both sides of it.
    /// </summary>
    [SerializeField]
    private BezierControlPointMode[] modes;

    [SerializeField]
    private bool loop;

    /// <summary>
    /// A looped spline ends on its first point.
    /// </summary>
    public bool Loop
    {
        get { return loop; }
    }

    public Vector3 GetPoint(float t)
    {
        int i = ToCurve(ref t);
        return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
    }

    public Vector3 GetDirection(float t)
    {
        int i = ToCurve(ref t);
        // As in BezierCurve, the transformed position is taken off again to leave a direction.
        return (transform.TransformPoint(Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) - transform.position).normalized;
    }

    /// <summary>
    /// Turns t over the whole spline into t on one curve and returns that curve's first point.
    /// </summary>
    int ToCurve(ref float t)
    {
        int curveCount = (points.Length - 1) / 3;
        t = Mathf.Clamp01(t) * curveCount;
        int curve = Mathf.Min((int)t, curveCount - 1);
        t -= curve;
        return curve * 3;
    }

    void Awake()
    {
        EnforceModes();
    }

    void OnValidate()
    {
        EnforceModes();
    }

    /// <summary>
    /// Closes a looped spline, then at each joint sets the handle after it from the handle before
    /// it: Mirrored mirrors it, Aligned points the opposite way but keeps its own length, Free
    /// leaves it. The ends of an open spline have one handle each and are left as they are.
    /// </summary>
    void EnforceModes()
    {
        if (points == null || points.Length < 4)
        {
            return;
        }
        int last = points.Length - 1;
        if (loop)
        {
            points[last] = points[0];
        }
        for (int j = 0; modes != null && j < modes.Length && j * 3 <= last; j++)
        {
            int joint = j * 3;
            if (modes[j] == BezierControlPointMode.Free || (!loop && (joint == 0 || joint == last)))
            {
                continue;
            }
            int before = joint > 0 ? joint - 1 : last - 1;
            int after = joint < last ? joint + 1 : 1;
            Vector3 handle = points[joint] - points[before];
            if (modes[j] == BezierControlPointMode.Aligned)
            {
                handle = handle.normalized * (points[after] - points[joint]).magnitude;
            }
            points[after] = points[joint] + handle;
        }
    }
}
