// Stands in for the car and engine prefabs of the Unity project (Resources/Cars/<carResourceName>,
// Resources/Engines/<engine name>) and the rim prefab that CarBrinenex's Load_Rims menu fits: built
// from the game's components over the car and part data, with plain boxes as placeholder geometry.
// Car local space: front towards +z, right towards +x, wheels on the floor (y 0).
using System.Collections.Generic;
using UnityEngine;

static class Prefabs
{
	// Which part must come off first (child) before which (parent), sub id k to sub id k; the data has no field for it.
	static readonly string[][] Pairs =
	{
		new[] { "unit_wheel", "unit_brake_disc" }, new[] { "unit_muffler", "unit_exhaust_pipe" }, new[] { "unit_valve_cover", "unit_cylinder_head" },
		new[] { "unit_air_filter", "unit_intake_manifold" }, new[] { "unit_oil_pan", "unit_crankshaft" }, new[] { "unit_gearbox", "unit_clutch" },
	};

	// Box size and place of each body part, the k-th place for sub id k. Engine parts lie on a flat grid instead.
	static readonly Dictionary<string, (Vector3 size, Vector3[] at)> BodyPlaces = new Dictionary<string, (Vector3, Vector3[])>
	{
		{ "unit_hood", (V(1.5f, 0.06f, 1f), new[] { V(0f, 1.03f, 1.35f) }) },
		{ "unit_wheel", (V(0.25f, 0.66f, 0.66f), Corners(0.85f, 0.33f)) },
		{ "unit_brake_disc", (V(0.06f, 0.5f, 0.5f), Corners(0.85f, 0.33f)) }, // inside the wheel: reached once the wheel is off
		{ "unit_shock_absorber", (V(0.12f, 0.4f, 0.12f), Corners(0.55f, 0.8f)) },
		{ "unit_bumper", (V(1.7f, 0.2f, 0.12f), new[] { V(0f, 0.55f, 2.06f), V(0f, 0.55f, -2.06f) }) },
		{ "unit_door", (V(0.06f, 0.5f, 1.1f), new[] { V(-0.93f, 0.75f, -0.1f), V(0.93f, 0.75f, -0.1f) }) },
		{ "unit_muffler", (V(0.3f, 0.16f, 0.35f), new[] { V(0.45f, 0.2f, -1.85f) }) },
		{ "unit_exhaust_pipe", (V(0.1f, 0.1f, 0.8f), new[] { V(0.45f, 0.25f, -0.8f) }) },
	};
	static readonly Vector3 EnginePartSize = V(0.2f, 0.06f, 0.2f);
	const float EngineSpacing = 0.35f, EngineHeight = 0.6f;

	// The painted body shell (no collider, so taps reach the parts) and the twelve dirt spots on it, each facing out.
	static readonly (string name, Vector3 at)[] Shell = { ("Body_Front", V(0f, 0.65f, 1.35f)), ("Body_Cabin", V(0f, 0.85f, -0.15f)), ("Body_Rear", V(0f, 0.65f, -1.5f)) };
	static readonly Vector3 Up = V(-90f, 0f, 0f), Left = V(0f, -90f, 0f), Right = V(0f, 90f, 0f), Front = Vector3.zero;
	static readonly (Vector3 at, Vector3 facing)[] DirtPlaces =
	{
		(V(-0.4f, 1.42f, 0.3f), Up), (V(0.4f, 1.42f, 0.3f), Up), (V(-0.4f, 1.42f, -0.55f), Up), (V(0.4f, 1.42f, -0.55f), Up),
		(V(-0.4f, 1.02f, -1.5f), Up), (V(0.4f, 1.02f, -1.5f), Up),
		(V(-0.92f, 0.8f, 1.75f), Left), (V(0.92f, 0.8f, 1.75f), Right), (V(-0.92f, 0.8f, -1.75f), Left), (V(0.92f, 0.8f, -1.75f), Right),
		(V(-0.5f, 0.82f, 2.02f), Front), (V(0.5f, 0.82f, 2.02f), Front),
	};
	static readonly string[] WheelMounts = { "wheel_mount_L_front", "wheel_mount_R_front", "wheel_mount_L_rear", "wheel_mount_R_rear" };

	public static void Register()
	{
		GameObject rim = Node("Rim", null, Vector3.zero);
		Mesh(rim, "CarPart");
		EngineHost.RegisterPrefab("Rims/Rim", rim);
		var engines = new List<EngineTypeBrinenex>();
		foreach (CarDataPresetBrinenex car in GameLogic.CarListManager.carList)
		{
			EngineHost.RegisterPrefab(Declarations.PATH_CARS + car.carResourceName, Car(car, rim));
			if (!engines.Contains(car.engineType)) engines.Add(car.engineType);
		}
		foreach (EngineTypeBrinenex engine in engines)
		{
			GameObject root = Node(Declarations.GetEngineName(engine), null, Vector3.zero);
			root.AddComponent<ExplodePartManager>();
			AddUnits(root, engine, false);
			EngineHost.RegisterPrefab(Declarations.PATH_ENGINES + root.name, root);
		}
	}

	static GameObject Car(CarDataPresetBrinenex data, GameObject rim)
	{
		GameObject root = Node(data.carResourceName, null, Vector3.zero);
		CarBrinenex car = root.AddComponent<CarBrinenex>();
		ColorChange paint = root.AddComponent<ColorChange>();
		car.bodyContainer = Node("BodyContainer", root, Vector3.zero);
		car.engineContainer = Node("EngineContainer", root, Vector3.zero);
		car.changeColorPosT = Node("ColorChangePos", root, V(0f, 1.5f, 2.6f)).transform;
		car.RimPrefab = rim;
		// One child under BodyContainer, so ShowBody (which activates its direct children) does not bring back taken-off parts or fixed dirt.
		GameObject body = Node("Body", car.bodyContainer, Vector3.zero);
		foreach ((string name, Vector3 at) in Shell) paint.renderers.Add(Mesh(Node(name, body, at), "CarBody"));
		Dictionary<string, UnitBrinenex> units = AddUnits(body, data.engineType, true);
		for (int k = 0; k < WheelMounts.Length; k++) Object.Instantiate(rim, Node(WheelMounts[k], units["unit_wheel_" + k].gameObject, Vector3.zero).transform);
		for (int i = 0; i < DirtPlaces.Length; i++)
		{
			GameObject spot = Node("DecalDirt_" + i, body, DirtPlaces[i].at);
			spot.transform.localRotation = Quaternion.Euler(DirtPlaces[i].facing);
			DirtInfo dirt = spot.AddComponent<DirtInfo>();
			Mesh(spot, "DecalDirt");
			spot.AddComponent<Decal>();
			ColliderInfo info = Box(spot, V(0.3f, 0.3f, 0.04f));
			info.dirt = dirt;
			dirt.dirtDataId = i;
			dirt.collision = info.gameObject;
		}
		return root;
	}

	// One UnitBrinenex per sub id of every preset for this engine type on this side (body or engine), in data order, named unitName_subId.
	static Dictionary<string, UnitBrinenex> AddUnits(GameObject parent, EngineTypeBrinenex engine, bool body)
	{
		var parts = new List<(UnitDataPresetBrinenex preset, int subId)>();
		foreach (UnitDataPresetBrinenex p in GameLogic.UnitDataManager.unitDataPresetList)
		{
			bool onBody = p.unitType == UnitType.BODY || p.unitType == UnitType.CHASSIS || p.unitType == UnitType.BREAKS || p.unitType == UnitType.EXHAUST;
			if (onBody == body && p.engineType.Contains(engine))
				for (int k = 0; k < p.subIdCount[p.engineType.IndexOf(engine)]; k++) parts.Add((p, k));
		}
		int cols = (int)System.Math.Ceiling(System.Math.Sqrt(parts.Count)), rows = (parts.Count + cols - 1) / cols;
		var units = new Dictionary<string, UnitBrinenex>();
		for (int i = 0; i < parts.Count; i++)
		{
			(UnitDataPresetBrinenex p, int k) = parts[i];
			Vector3 size = EnginePartSize, at = V((i % cols - (cols - 1) / 2f) * EngineSpacing, EngineHeight, (i / cols - (rows - 1) / 2f) * EngineSpacing);
			if (body) { size = BodyPlaces[p.unitName].size; at = BodyPlaces[p.unitName].at[k]; }
			GameObject g = Node(p.unitName + "_" + k, parent, at);
			UnitBrinenex unit = g.AddComponent<UnitBrinenex>();
			unit.unitDataId = p.unitDataPresetId;
			unit.unitSubId = k;
			unit.objects.Add(new UnitObjectBrinenex(Mesh(Node("mesh", g, Vector3.zero), "CarPart")));
			ColliderInfo info = Box(g, size);
			info.unit = unit;
			unit.collision = info.gameObject;
			units[g.name] = unit;
		}
		foreach (string[] pair in Pairs)
			for (int k = 0; units.TryGetValue(pair[0] + "_" + k, out UnitBrinenex child) && units.TryGetValue(pair[1] + "_" + k, out UnitBrinenex holder); k++)
			{
				holder.childs.Add(child);
				child.parents.Add(holder);
			}
		return units;
	}

	// A new object at a local place under parent, or an inactive root when parent is null; nothing on it awakes until it is instantiated.
	static GameObject Node(string name, GameObject parent, Vector3 at)
	{
		var g = new GameObject(name);
		if (parent == null) g.SetActive(false);
		else g.transform.SetParent(parent.transform, false);
		g.transform.localPosition = at;
		return g;
	}

	static Renderer Mesh(GameObject g, string material)
	{
		Renderer r = g.AddComponent<MeshRenderer>();
		r.sharedMaterial = Resources.Load<Material>("Materials/" + material);
		return r;
	}

	// The box collider child "col" that raycasts hit, with the ColliderInfo naming its unit or dirt.
	static ColliderInfo Box(GameObject owner, Vector3 size)
	{
		GameObject col = Node("col", owner, Vector3.zero);
		col.AddComponent<BoxCollider>().size = size;
		return col.AddComponent<ColliderInfo>();
	}

	static Vector3[] Corners(float x, float y) => new[] { V(-x, y, 1.3f), V(x, y, 1.3f), V(-x, y, -1.3f), V(x, y, -1.3f) };

	static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
}
