// Stand-in for the decal asset's Decal component: it keeps the material and the build-on-start
// switch that DirtInfo sets; nothing is rendered, so no decal mesh is built.
using UnityEngine;

public class Decal : MonoBehaviour
{
	public Material material;
	public bool createDecalOnStart;
}
