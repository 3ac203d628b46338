using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Exploded view of an engine. Each PlayExplodeAnim call sends the engine's parts out from their
/// places, away from the engine's centre, or brings them back, over a short animation.
/// </summary>
public class ExplodePartManager : MonoBehaviour
{
    public enum AnimationDirection
    {
        backwardTowardsEngine,
        forwardTowardsDetails
    }

    /// <summary>
    /// Runs when an outward move ends.
    /// </summary>
    public Action OnExplodeCompleted;
    /// <summary>
    /// True while the parts move.
    /// </summary>
    public bool isExplodingOn;

    const float duration = 0.75f;
    // Each part moves out by this share of its distance from the centre.
    const float spread = 0.8f;

    AnimationDirection direction = AnimationDirection.backwardTowardsEngine;
    // 0 with the parts in place, 1 with them fully out.
    float progress;
    readonly List<Transform> parts = new List<Transform>();
    readonly List<Vector3> outOffsets = new List<Vector3>();
    readonly List<Vector3> appliedOffsets = new List<Vector3>();

    /// <summary>
    /// Flips the direction, also halfway through a move, and returns the new one.
    /// </summary>
    public AnimationDirection PlayExplodeAnim()
    {
        if (direction == AnimationDirection.forwardTowardsDetails)
        {
            direction = AnimationDirection.backwardTowardsEngine;
        }
        else
        {
            direction = AnimationDirection.forwardTowardsDetails;
            if (progress <= 0f)
            {
                CollectParts();
            }
        }
        isExplodingOn = true;
        return direction;
    }

    public bool isShowPartsOn()
    {
        return progress > 0f;
    }

    /// <summary>
    /// Takes the parts that are not inside another part (those move with it) and their outward
    /// offsets from the centre of them all.
    /// </summary>
    void CollectParts()
    {
        parts.Clear();
        outOffsets.Clear();
        appliedOffsets.Clear();
        Vector3 centre = Vector3.zero;
        foreach (UnitBrinenex unit in GetComponentsInChildren<UnitBrinenex>(true))
        {
            if (!IsInsideOtherPart(unit.transform))
            {
                parts.Add(unit.transform);
                centre += unit.transform.position;
            }
        }
        if (parts.Count > 0)
        {
            centre = centre / parts.Count;
        }
        foreach (Transform part in parts)
        {
            outOffsets.Add(spread * (part.position - centre));
            appliedOffsets.Add(Vector3.zero);
        }
    }

    bool IsInsideOtherPart(Transform part)
    {
        for (Transform t = part.parent; t != null && t != transform; t = t.parent)
        {
            if (t.GetComponent<UnitBrinenex>() != null)
            {
                return true;
            }
        }
        return false;
    }

    void Update()
    {
        if (!isExplodingOn)
        {
            return;
        }
        bool outward = direction == AnimationDirection.forwardTowardsDetails;
        progress = Mathf.Clamp01(progress + (outward ? 1f : -1f) * Time.deltaTime / duration);
        float eased = progress * progress * (3f - 2f * progress);
        // Only the change of offset is applied, so moves the parts make themselves are kept.
        for (int i = 0; i < parts.Count; i++)
        {
            if (parts[i] != null)
            {
                Vector3 offset = eased * outOffsets[i];
                parts[i].position = parts[i].position + offset - appliedOffsets[i];
                appliedOffsets[i] = offset;
            }
        }
        if (progress == (outward ? 1f : 0f))
        {
            isExplodingOn = false;
            if (outward && OnExplodeCompleted != null)
            {
                OnExplodeCompleted();
            }
        }
    }
}
