/*
 * Drives one dirt decal on a car. It clones the renderer's shared material so that alpha and the
 * _Blend float can change for this dirt alone, and maps statuses 0, 1 and 2 to the restored,
 * filled and fixed looks. Set binds a DirtData and shows its status. AddBlendSzpachla and
 * RemoveAlpha move the look in steps and report when a limit is reached. SetStatus writes the new
 * status back into the bound data.
 */
using System;
using UnityEngine;

public class DirtInfo : MonoBehaviour
{
    public GameObject collision;
    public int dirtDataId;
    [NonSerialized]
    public DirtData data;

    Renderer rend;
    Decal decal;
    Material material;

    /// <summary>
    /// Set can run before Start, so both paths check this flag and clone the material only once.
    /// </summary>
    bool wasInit = false;

    void Start()
    {
        if(!wasInit)
        {
            Initialize();
        }
    }

    void Initialize()
    {
        rend = GetComponent<Renderer>();
        decal = GetComponent<Decal>();
        // The renderer and the decal share this one clone, so both show the same changes.
        // OnDestroy destroys it.
        material = new Material(rend.sharedMaterial);
        rend.material = material;
        decal.material = material;
        wasInit = true;
    }

    public void Set(DirtData data)
    {
        if (!wasInit)
        {
            Initialize();
        }
        this.data = data;
        // Without data the dirt is shown as status 0, and no status is stored because there is no
        // data to write to.
        if (data != null)
        {
            SetStatus(data.status);
        }
        else
        {
            SetStatus(0);
        }

        decal.createDecalOnStart = true;
    }

    void OnDestroy()
    {
        Destroy(material);
    }

    public void RemoveDecal()
    {
        // RemoveDecal may run before Initialize, so the Decal component is fetched here if needed.
        if(decal == null)
        {
            decal = GetComponent<Decal>();
        }
        decal.createDecalOnStart = false;
        Destroy(gameObject);
    }

    void SetDestored()
    {
        Color col = material.color;
        col.a = 1.0f;
        material.color = col;
        // 0 and 1 are the two ends of the range that AddBlendSzpachla clamps to.
        material.SetFloat("_Blend", 0);
        collision.SetActive(true);
        gameObject.SetActive(true);
    }

    void SetSzpachled()
    {
        Color col = material.color;
        col.a = 1.0f;
        material.color = col;
        material.SetFloat("_Blend", 1);
    }

    void SetFixed()
    {
        Color col = material.color;
        col.a = 0;
        material.color = col;
        material.SetFloat("_Blend", 1);
        collision.SetActive(false);
        // Hides both the dirt and its collision object; SetDestored turns both back on.
        gameObject.SetActive(false);
    }

    public void SetBlendSzpachla(float value)
    {
        material.SetFloat("_Blend", value);
    }

    public bool AddBlendSzpachla(float value)
    {
        // Example: a blend of 0.7 plus 0.5 clamps to 1.0 and returns true. A negative value lowers
        // the blend, but never below 0.
        float percent = material.GetFloat("_Blend");
        percent += value;
        percent = Mathf.Clamp01(percent);
        material.SetFloat("_Blend", percent);
        if (percent >= 1.0f)
        {
            return true;
        }
        return false;
    }

    public float GetAlpha()
    {
        return material.color.a;
    }

    public bool RemoveAlpha(float value)
    {
        Color col = material.color;
        float alpha = col.a;
        // Example: an alpha of 0.3 minus 0.5 clamps to 0 and returns true.
        alpha -= value;
        alpha = Mathf.Clamp01(alpha);
        col.a = alpha;
        material.color = col;
        if(alpha <= 0)
        {
            return true;
        }
        return false;
    }

    public void SetAlpha(float value)
    {
        Color col = material.color;
        col.a = value;
        material.color = col;
    }

    /// <summary>
    /// Entering status 1 counts toward the trophy, even when withEffect is false; restoring a dirt
    /// already at 1 does not count again.
    /// </summary>
    public void SetStatus(int status, bool withEffect = true)
    {
        // With withEffect false, the status is stored without changing materials or active state.
        if (status == 0)//dirt
        {
            if (withEffect)
            {
                SetDestored();
            }
        }
        else if (status == 1)//szpachla
        {
            // This check comes before data.status is written at the end, so the comparison sees
            // the previous status.
            if (GetStatus() != 1)
            {
                MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[(int)TrophyType.DirtRemoveCount]++;
                ASingleton<TrophyManager>.Instance.OnTrophy(TrophyType.DirtRemoveCount);
            }
            if (withEffect)
            {
                SetSzpachled();
            }
        }
        else if (status == 2)
        {
            if (withEffect)
            {
                SetFixed();
            }
        }
        // Statuses other than 0, 1 and 2 change no visuals, but they are still stored.
        if(data != null)
        {
            data.status = status;
        }
    }

    public int GetStatus()
    {
        if(data == null)
        {
            return 0;
        }
        return data.status;
    }
}
