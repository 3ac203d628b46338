// Stands in for the Unity engine: built-in components (Transform, Camera, Renderer, colliders, AudioSource, UI Text) and Physics.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Vector3 localPos, localScl = Vector3.one;
        Quaternion localRot = Quaternion.identity;
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// This is internal in this stub, so game code cannot read it, while Unity's
        /// Transform.lossyScale is public; the same holds for root below.
        /// </summary>
        internal Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPos + localRot * Vector3.Scale(localScl, p);
            return parentT == null ? local : parentT.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentT == null ? p : parentT.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRot) * (inParent - localPos);
            return new Vector3(v.x / localScl.x, v.y / localScl.y, v.z / localScl.z);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, Vector3.up);
        }

        internal Transform root => parentT == null ? this : parentT.root;
        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetAsFirstSibling()
        {
            List<Transform> list = parentT?.children;
            if (list != null) { list.Remove(this); list.Insert(0, this); }
            else if (Engine.roots.Remove(go)) Engine.roots.Insert(0, go);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (newParent == parentT) return;
            bool wasActive = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (parentT != null) parentT.children.Remove(this); else Engine.roots.Remove(go);
            parentT = newParent;
            if (newParent != null) newParent.children.Add(this); else if (!go.asset) Engine.roots.Add(go);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScl = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (wasActive != go.activeInHierarchy) Engine.Sync(go);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.ActiveObjects())
                    if (g.tag == "MainCamera") { Camera c = g.GetComponent<Camera>(); if (c && c.enabled) return c; }
                return null;
            }
        }

        float TanHalf => MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Perspective projection over Screen.width x Screen.height; the ray starts at the camera.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float aspect = (float)Screen.width / Screen.height;
            var dir = new Vector3((2f * pos.x / Screen.width - 1f) * TanHalf * aspect, (2f * pos.y / Screen.height - 1f) * TanHalf, 1f);
            return new Ray(transform.position, transform.rotation * dir);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3((v.x / (v.z * TanHalf * aspect) + 1f) * 0.5f * Screen.width, (v.y / (v.z * TanHalf) + 1f) * 0.5f * Screen.height, v.z);
        }

        public void Render() { } // draws nothing: the target stays blank
    }

    public class Renderer : Component
    {
        Material[] sharedMats = new Material[1];
        [NonSerialized] bool instanced;

        void Instance()
        {
            if (instanced) return;
            instanced = true;
            for (int i = 0; i < sharedMats.Length; i++) if (sharedMats[i] != null) sharedMats[i] = new Material(sharedMats[i]);
        }
        public Material sharedMaterial { get => sharedMats.Length > 0 ? sharedMats[0] : null; set => sharedMats[0] = value; }
        public Material material { get { Instance(); return sharedMaterial; } set => sharedMats[0] = value; }
        public Material[] materials { get { Instance(); return (Material[])sharedMats.Clone(); } set => sharedMats = (Material[])value.Clone(); }

        // World bounds of the placeholder geometry: a unit cube through the object's transform.
        public Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(new Vector3(-0.5f, -0.5f, -0.5f)), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Collider : Behaviour { }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
    }

    public class BoxCollider2D : Behaviour { }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        // Against enabled BoxColliders on active objects, as oriented boxes in world space; the nearest hit wins.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (Component c in Engine.ActiveComponents())
            {
                if (!(c is BoxCollider box) || !box.enabled) continue;
                Vector3 start = box.transform.InverseTransformPoint(ray.origin), o = start - box.center;
                Vector3 d = box.transform.InverseTransformPoint(ray.origin + ray.direction) - start;
                Vector3 h = box.size * 0.5f;
                // Because tMin starts at 0, a ray whose origin lies inside a box hits it at
                // distance 0 with the origin as the point; Unity's Physics.Raycast does not report
                // colliders that contain the ray's origin.
                float tMin = 0f, tMax = float.MaxValue;
                if (!Slab(o.x, d.x, h.x, ref tMin, ref tMax) || !Slab(o.y, d.y, h.y, ref tMin, ref tMax) || !Slab(o.z, d.z, h.z, ref tMin, ref tMax)) continue;
                if (tMin >= best) continue;
                best = tMin;
                hit = new RaycastHit { collider = box, distance = tMin, point = ray.GetPoint(tMin) };
            }
            return hit.collider != null;
        }

        static bool Slab(float o, float d, float h, ref float tMin, ref float tMax)
        {
            if (MathF.Abs(d) < 1e-9f) return o >= -h && o <= h;
            float t1 = (-h - o) / d, t2 = (h - o) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            tMin = MathF.Max(tMin, t1); tMax = MathF.Min(tMax, t2);
            return tMin <= tMax;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Nothing is heard in this stub, volume is ignored, and isPlaying stays true until Stop is
        /// called, whereas in Unity it turns false by itself once a non-looping clip has finished
        /// playing.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    public class AudioListener : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
        public Color color = Color.white;
    }
}
