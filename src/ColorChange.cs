using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paint and rust of the car body. New paint spreads from a start point over the body renderers,
/// nearest first; rust is the _Rust float of the body materials and stays on across repaints.
/// </summary>
public class ColorChange : MonoBehaviour
{
    public List<Renderer> renderers = new List<Renderer>();

    // Seconds until the paint reaches the farthest renderer.
    const float spreadTime = 1f;

    bool isRusted;
    bool isPainting;
    Material paint;
    Action onPainted;
    Vector3 start;
    float farthest;
    float timer;
    // Renderers the paint has not reached yet, nearest first.
    List<Renderer> unpainted = new List<Renderer>();

    public void StartEffectWithCustomMaterial(Vector3 startPos, Material mat, Action onDone)
    {
        start = startPos;
        paint = mat;
        onPainted = onDone;
        timer = 0f;
        unpainted = new List<Renderer>(renderers);
        unpainted.Sort((a, b) => Vector3.Distance(start, a.transform.position).CompareTo(Vector3.Distance(start, b.transform.position)));
        farthest = unpainted.Count > 0 ? Vector3.Distance(start, unpainted[unpainted.Count - 1].transform.position) : 0f;
        isPainting = true;
    }

    /// <summary>
    /// Paints every renderer at once and drops a paint effect still running, with its callback.
    /// </summary>
    public void SetMaterialInstant(Material mat)
    {
        isPainting = false;
        onPainted = null;
        unpainted.Clear();
        foreach (Renderer r in renderers)
        {
            Paint(r, mat);
        }
    }

    public void SetRust()
    {
        isRusted = true;
        foreach (Renderer r in renderers)
        {
            SetRustAmount(r, 1f);
        }
    }

    public void RemoveRust()
    {
        isRusted = false;
        foreach (Renderer r in renderers)
        {
            SetRustAmount(r, 0f);
        }
    }

    void Update()
    {
        if (!isPainting)
        {
            return;
        }
        timer += Time.deltaTime;
        // The paint front moves out from the start point at an even speed.
        float front = farthest * Mathf.Clamp01(timer / spreadTime);
        while (unpainted.Count > 0 && Vector3.Distance(start, unpainted[0].transform.position) <= front)
        {
            Paint(unpainted[0], paint);
            unpainted.RemoveAt(0);
        }
        if (unpainted.Count == 0)
        {
            isPainting = false;
            Action done = onPainted;
            onPainted = null;
            if (done != null)
            {
                done();
            }
        }
    }

    void Paint(Renderer r, Material mat)
    {
        r.material = mat;
        if (isRusted)
        {
            SetRustAmount(r, 1f);
        }
    }

    void SetRustAmount(Renderer r, float amount)
    {
        Material[] materials = r.materials;
        foreach (Material m in materials)
        {
            m.SetFloat("_Rust", amount);
        }
        r.materials = materials;
    }
}
