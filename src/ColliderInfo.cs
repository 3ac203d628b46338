/*
 * Links a collider object to a unit and a dirt, and supplies a pivot that falls back to its own
 * transform, even before Awake.
 */
using UnityEngine;

public class ColliderInfo : MonoBehaviour
{
    public UnitBrinenex unit;
    public Transform pivot;
    public DirtInfo dirt;
    void Awake()
    {
        if (pivot == null)
        {
            pivot = transform;
        }
    }

    public Transform GetPivot()
    {
        if (pivot == null)
        {
            pivot = transform;
        }
        return pivot;
    }
}
