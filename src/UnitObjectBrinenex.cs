/*
 * Wraps one renderer and shows unit states by swapping its whole material array. Init, which runs
 * only in play mode, captures the renderer's original materials, their colors and the attached and
 * detached positions. It loads shared template materials from Resources once into static fields
 * and clones per-renderer copies for each state. The Set methods assign these arrays, SetBase
 * restores the originals, and the two destruction variants are built on their first call and get a
 * _Destro value on every call. LerpAlpha and LerpDiscard change properties of whatever materials
 * the renderer currently holds.
 */
using System;
using UnityEngine;

[Serializable]
public class UnitObjectBrinenex
{
    public GameObject go;
    public Renderer renderer;
    [NonSerialized]
    public Material[] materials;
    [NonSerialized]
    public Material[] matDetachings;
    [NonSerialized]
    public Material[] matDetacheds;
    [NonSerialized]
    public Material[] matNeedDetaches;
    [NonSerialized]
    public Material[] matNeedDetachesDestros;
    [NonSerialized]
    public Material[] matSelects;
    [NonSerialized]
    public Material[] matDestroyeds;
    [NonSerialized]
    public Material[] matToFixes;
    [NonSerialized]
    public Color[] baseColors;

    /// <summary>
    /// Templates shared by every instance and loaded on the first Init. Each instance clones them
    /// instead of editing them.
    /// </summary>
    static Material matDetaching;
    static Material matDetached;
    static Material matNeedDetach;
    static Material matNeedDetachDestro;
    static Material matSelected;
    static Material matDestroyed;
    static Material matToFix;

    public float delay;
    /// <summary>
    /// Offset added to the attached position, so a local position of (0,1,0) gives a detached
    /// position of (0,1.25,0).
    /// </summary>
    public Vector3 moveVec = Vector3.up * 0.25f;
    public float duration = 0.5f;
    public AnimationCurve animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    [NonSerialized]
    public Vector3 posAttached;
    [NonSerialized]
    public Vector3 posDetached;

    public AxisDirType moveDirType;

    private Transform _transf;
    public Transform transf
    {
        get
        {
            // Fetched lazily and cached. Unity's bool check on a destroyed transform is false,
            // which triggers a fetch again.
            if (!_transf)
            {
                _transf = go.transform;
            }
            return _transf;
        }
    }

    public UnitObjectBrinenex()
    {
    }

    public UnitObjectBrinenex(Renderer renderer)
    {
        this.go = renderer.gameObject;
        this.renderer = renderer;
    }

    public void Init()
    {
        // In edit mode every array stays null, so the null-checked methods do nothing and IsBase
        // returns false.
        if(!Application.isPlaying)
        {
            return;
        }
        // Renderer.materials returns per-renderer instances. This array is the base set that
        // SetBase and IsBase compare against.
        this.materials = this.renderer.materials;
        this.baseColors = new Color[renderer.materials.Length];
        for(int i = 0; i < baseColors.Length; ++i)
        {
            this.baseColors[i] = this.renderer.materials[i].color;
        }
        this.posAttached = this.transf.localPosition;
        this.posDetached = this.posAttached + this.moveVec;
        if(matDetaching == null)
        {
            matDetaching = Resources.Load<Material>("Materials/MatStandardDetaching");
        }
        if(matDetached == null)
        {
            matDetached = Resources.Load<Material>("Materials/MatStandardDetached");
        }
        if(matNeedDetach == null)
        {
            matNeedDetach = Resources.Load<Material>("Materials/MatStandardNeedDetach");
        }
        if(matToFix == null)
        {
            matToFix = Resources.Load<Material>("Materials/MatStandardToFix");
        }
        if(matSelected == null)
        {
            matSelected = Resources.Load<Material>("Materials/MatStandardSelected");
        }
        if(matDestroyed == null)
        {
            matDestroyed = Resources.Load<Material>("Materials/MatDestroyed");
        }
        if(matNeedDetachDestro == null)
        {
            matNeedDetachDestro = Resources.Load<Material>("Materials/MatStandardDetachingDestro");
        }
        
        if(materials != null)
        {
            this.matDetachings = new Material[this.materials.Length];
            for(int i = 0; i < this.matDetachings.Length; ++i)
            {
                // The detaching copy keeps the original color, metallic, glossiness and texture.
                // _Visible starts at 1 so the part is fully shown before LerpDiscard lowers it.
                this.matDetachings[i] = new Material(matDetaching);
                this.matDetachings[i].color = this.materials[i].color;
                this.matDetachings[i].SetFloat("_Metallic", this.materials[i].GetFloat("_Metallic"));
                this.matDetachings[i].SetFloat("_Glossiness", this.materials[i].GetFloat("_Glossiness"));
                this.matDetachings[i].SetFloat("_Visible", 1f);
                this.matDetachings[i].mainTexture = materials[i].mainTexture;
            }
            
            this.matDetacheds = new Material[this.materials.Length];
            for(int i = 0; i < this.matDetacheds.Length; ++i)
            {
                // The detached, need-detach and to-fix copies are plain template clones without
                // the original color or texture.
                this.matDetacheds[i] = new Material(matDetached);
            }
            
            this.matNeedDetaches = new Material[this.materials.Length];
            for(int i = 0; i < this.matNeedDetaches.Length; ++i)
            {
                this.matNeedDetaches[i] = new Material(matNeedDetach);
            }
            
            this.matToFixes = new Material[this.materials.Length];
            for(int i = 0; i < this.matToFixes.Length; ++i)
            {
                this.matToFixes[i] = new Material(matToFix);
            }
            
            this.matSelects = new Material[this.materials.Length];
            for(int i = 0; i < this.matSelects.Length; ++i)
            {
                this.matSelects[i] = new Material(matSelected);
                // The selected copy keeps only the original texture.
                this.matSelects[i].mainTexture = this.materials[i].mainTexture;
            }
        }
    }

    public void LerpAlpha(float f)
    {
        if (this.materials != null)
        {
            for (int i = 0; i < renderer.materials.Length; ++i)
            {
                // Fades from the stored base alpha toward 0. For example, base alpha 1 and f 0.5
                // give 0.5, while color RGB stays at base.
                float a = Mathf.Lerp(this.baseColors[i].a, 0f, f);
                Color color = this.baseColors[i];
                color.a = a;
                renderer.materials[i].color = color;
            }
        }
    }

    public void LerpDiscard(float f)
    {
        if (this.materials != null)
        {
            for (int i = 0; i < renderer.materials.Length; ++i)
            {
                // Writes f directly as _Visible. Only shaders that read that property respond.
                renderer.materials[i].SetFloat("_Visible", f);
            }
        }
    }

    public void SetBase()
    {
        if (this.materials != null)
        {
            // Reassigning the originals and reapplying base colors undoes any alpha fade.
            renderer.materials = this.materials;
            for(int i = 0; i < materials.Length; ++i)
            {
                renderer.materials[i].color = this.baseColors[i];
            }
        }
    }

    public bool IsBase()
    {
        if (this.materials != null && this.materials.Length > 0)
        {
            // Compares the first slot against the stored originals by reference, so it is true
            // only while the base set is assigned.
            if (renderer.materials[0] == materials[0])
                return true;
            return false;
        }
        return false;
    }

    public void SetDetachAttach()
    {
        if (matDetachings != null)
            renderer.materials = matDetachings;
    }

    public void SetNeedDetach()
    {
        if (matNeedDetaches != null)
            renderer.materials = matNeedDetaches;
    }

    public void SetToFix()
    {
        if (matToFixes != null)
            renderer.materials = matToFixes;
    }

    public void SetSelected()
    {
        if (matSelects != null)
            renderer.materials = matSelects;
    }

    public void SetDetached()
    {
        if (matDetacheds != null)
            renderer.materials = matDetacheds;
    }

    public void SetNeedDetachDestro(float destroFactor)
    {
        // Built on the first call and reused afterwards. It clones from materials captured by
        // Init, copying color, metallic, glossiness and texture.
        if(matNeedDetachesDestros == null)
        {
            if(matNeedDetachDestro == null)
            {
                matNeedDetachDestro = Resources.Load<Material>("Materials/MatStandardDetachingDestro");
            }
            this.matNeedDetachesDestros = new Material[this.materials.Length];
            for(int i = 0; i < matNeedDetachesDestros.Length; ++i)
            {
                matNeedDetachesDestros[i] = new Material(matNeedDetachDestro);
                matNeedDetachesDestros[i].color = materials[i].color;
                matNeedDetachesDestros[i].SetFloat("_Metallic", materials[i].GetFloat("_Metallic"));
                matNeedDetachesDestros[i].SetFloat("_Glossiness", materials[i].GetFloat("_Glossiness"));
                matNeedDetachesDestros[i].mainTexture = materials[i].mainTexture;
            }
        }
        for(int i = 0; i < matNeedDetachesDestros.Length; ++i)
        {
            // The factor is rewritten on every copy at each call before the array is assigned.
            matNeedDetachesDestros[i].SetFloat("_Destro", destroFactor);
        }
        renderer.materials = matNeedDetachesDestros;
    }

    public void SetDestroyed(float destroFactor)
    {
        // Same lazy build as SetNeedDetachDestro, but from the destroyed template, and the factor
        // is again applied at each call.
        if(matDestroyeds == null)
        {
            if(matDestroyed == null)
            {
                matDestroyed = Resources.Load<Material>("Materials/MatDestroyed");
            }
            this.matDestroyeds = new Material[this.materials.Length];
            for(int i = 0; i < matDestroyeds.Length; ++i)
            {
                matDestroyeds[i] = new Material(matDestroyed);
                matDestroyeds[i].color = materials[i].color;
                matDestroyeds[i].SetFloat("_Metallic", materials[i].GetFloat("_Metallic"));
                matDestroyeds[i].SetFloat("_Glossiness", materials[i].GetFloat("_Glossiness"));
                matDestroyeds[i].mainTexture = materials[i].mainTexture;
            }
        }
        for(int i = 0; i < matDestroyeds.Length; ++i)
        {
            matDestroyeds[i].SetFloat("_Destro", destroFactor);
        }
        renderer.materials = matDestroyeds;
    }
}
