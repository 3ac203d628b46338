/*
 * Drives one car part, a unit made of several renderer objects, through attached, detached,
 * selected and broken looks, and animates it between its attached and detached poses. Parts form a
 * graph through `parents` and `childs`: a part can be attached only when every parent is attached,
 * and detached only when no child is still attached, and the lookups walk that graph recursively.
 * `Detach` and `Attach` start an animation in `SetAttachDetach`, which registers the part in
 * `GameLogic.attachingDetechingUnits` and enables `Update`. `Update` steps the per-object timers
 * until every object reaches its end and then settles the part into `SetAttached` or
 * `SetDetached`. The `unitData.unitStatus` condition value picks the look: 0 shows as detached, 1
 * to 99 as damaged, and anything else as the base look.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;


/// <summary>
/// The MonoBehaviour stays disabled unless it is selected or animating, so `Update` runs only while
/// it has work to do.
/// </summary>
public class UnitBrinenex : MonoBehaviour {
	public int unitDataId = 0;
	public int unitSubId = 0;

	[NonSerialized]
	public UnitDataBrinenex repairData = null;
	[NonSerialized]
	public UnitDataBrinenex unitData = null;

	public GameObject collision;

	[NonSerialized]
	private bool _canBeAttached = false;
	[NonSerialized]
	private bool _canBeDetached = false;

	[NonSerialized]
	public bool isAssemblyMode = false;
	[NonSerialized]
	public bool isDetachingAttaching = false;
	[NonSerialized]
	public bool isShowBroken = false;
	[NonSerialized]
	public bool isSelected = false;
	/// <summary>
	/// Animation clock in seconds. It grows while detaching and shrinks while attaching, and each
	/// object maps it through its own delay and duration.
	/// </summary>
	private float mDetachTime = 0.0f;
	[NonSerialized]
	public bool wasInit = false;

	[Tooltip ("Unity, ktore musza byc zdjete wczesniej, zeby to dalo sie zdjac")]
	public List<UnitBrinenex> childs = new List<UnitBrinenex>();
	[Tooltip ("Unity, ktore musza byc dodane wczesniej, zeby to dalo sie zalozyc")]
	public List<UnitBrinenex> parents = new List<UnitBrinenex>();
	[Tooltip("Renderery zwiazane z tym elementem")]
	public List<UnitObjectBrinenex> objects = new List<UnitObjectBrinenex>();

	/// <summary>
	/// Starts true, so a part counts as attached until `Set(data, repData)` or a detach says
	/// otherwise.
	/// </summary>
	[NonSerialized]
	public bool _isAttached = true;
	/// <summary>
	/// A value of -1 plays the attach animation, with the clock running down toward 0. A value of 1
	/// plays the detach animation, with the clock running up.
	/// </summary>
	private int animDir = -1;

	public bool canBeAttached{
		get{ return _canBeAttached; }
		set{ _canBeAttached = value; }
	}

	public bool canBeDetached{
		get{ return _canBeDetached; }
		set{ _canBeDetached = value; }
	}

	public bool isAttached
	{
		get{ return _isAttached; }
		set{ _isAttached = value; }
	}

	[ContextMenu("CheckParams")]
	private void CheckParams()
	{
		Debug.Log (name);
		Debug.Log ("canBeAttached "+canBeAttached );
		Debug.Log ("canBeDetached "+canBeDetached);
		Debug.Log ("isAttached "+isAttached);
	}

	private void Initialize()
	{
		for (int i = 0; i < objects.Count; ++i) {
			UnitObjectBrinenex uo = objects[i];
			uo.Init ();
		}
		wasInit = true;
	}

	void Awake()
	{
		// Turned off at once so that `Update` stays idle until `Select` or `SetAttachDetach` turns
		// it back on.
		enabled = false;
		if (!wasInit) {
			Initialize ();
		}
		if (unitData == null) {
			// Only built from the inspector ids when nothing was assigned before `Awake`, for
			// example by `Set(data, repData)`.
			unitData = new UnitDataBrinenex (unitDataId, unitSubId);
		}
	}

	void OnDisable()
	{
		// Keeps the global list of animating parts from holding a part that was disabled
		// mid-animation.
		GameLogic.attachingDetechingUnits.Remove (this);
	}

	void Update()
	{
		if (isDetachingAttaching) {
			bool bFinish = true;
			UnitObjectBrinenex uo = null;
			for (int i = 0; i < objects.Count; ++i) {
				uo = objects[i];
				// Progress of one object in 0..1. With delay 0.5, duration 1 and clock 1.0, fTime
				// is 0.5, the fade value becomes 1 - 0.25 = 0.75, and the position then follows
				// the curve value at 0.5.
				float fTime = (mDetachTime - uo.delay ) / uo.duration;
				fTime = Mathf.Clamp01 (fTime);

				// The animation ends only once every object has reached the end for its direction,
				// 1 when detaching and 0 when attaching.
				if (animDir >= 1 && fTime < 1) {
					bFinish = false;
				} else if (animDir < 1 && fTime > 0) {
					bFinish = false;
				} else if (fTime <= 0 && !uo.IsBase()) {
					// fix base for small duration
					uo.SetBase ();	
				}

				// Objects whose delay has not yet passed keep their current position and look.
				if (mDetachTime >= uo.delay ) {
					uo.LerpDiscard ( Mathf.Clamp01(1-fTime*fTime) );
					fTime = uo.animationCurve.Evaluate (fTime);
					uo.transf.localPosition = Vector3.LerpUnclamped (uo.posAttached, uo.posDetached, fTime);
				}
			}

			if (!bFinish) {
				mDetachTime += animDir * Time.deltaTime;
			} else {
				isDetachingAttaching = false;
				GameLogic.attachingDetechingUnits.Remove (this);

				if (isAttached) {
					SetAttached ();
					// Children that can now be attached but aren't are run through `SetDetached`
					// again, so their visibility follows the assembly-mode rules in that method.
					foreach (UnitBrinenex c in childs) {
						if (c.canBeAttached && !c.isAttached) {
							c.SetDetached ();
						}
					}
					// After an attach the clock is back at its start, so a later detach runs from
					// 0.
					mDetachTime = 0.0f;
				} else {
					SetDetached ();
				}
			}
		}
	}

	// for initial config
	public void Set()
	{
		// Resets every flag to a plain attached, unselected part with the base look, and does not
		// touch `unitData`.
		if (!wasInit) {
			Initialize ();
		}
		gameObject.SetActive (true);
		isSelected = false;
		canBeAttached = false;
		canBeDetached = false;
		isAttached = true;
		isAssemblyMode = false;
		isDetachingAttaching = false;
		SetObjectsBase ();
	}

	// for initial config
	public void Set(UnitDataBrinenex data, UnitDataBrinenex repData)
	{
		// Status 0 or below loads the part as detached. Otherwise it is placed in its attached
		// pose and any repair data passed in is dropped by `SetBaseValues`.
		if (!wasInit) {
			Initialize ();
		}
		unitData = data;
		repairData = repData;

		if (data.unitStatus <= 0) {
			isAttached = false;
			SetDetached ();
		} else {
			SetBaseValues ();
		}

		// A detached part gets animDir 1 and a clock set to maxDelay + maxDuration, so a later
		// attach animation starts from the fully detached end. With delays 0 and 0.2 and durations
		// 1 and 0.5, the clock starts at 1.2.
		animDir = isAttached ? -1 : 1;
		if (!isAttached) {
			float maxDuration = -100.0f;
			float maxDelay = -100.0f;
			for (int i = 0; i < objects.Count; ++i) {
				UnitObjectBrinenex uo = objects[i];
				if (uo.duration > maxDuration) {
					maxDuration = uo.duration;
				}
				if (uo.delay > maxDelay) {
					maxDelay = uo.delay;
				}
			}
			this.mDetachTime = maxDelay + maxDuration;
		}
	}

	// when select unit
	public void Select()
	{
		// Selection effects run only in play mode.
		if (!Application.isPlaying)
			return;

		isSelected = true;
		enabled = true;

		// All attached engine and body parts of the current car are first reset to their base
		// looks, which clears earlier selection and need-detach highlights before this part is
		// marked.
		foreach (UnitBrinenex unit in GameLogic.Instance.carBrinenex.engineUnits) {
			if (unit.isAttached) {
				unit.SetObjectsBase ();
			}
		}
		foreach (UnitBrinenex unit in GameLogic.Instance.carBrinenex.bodyUnits) {
			if (unit.isAttached) {
				unit.SetObjectsBase ();
			}
		}

		// In assembly mode this checks whether the parents allow attaching. Otherwise it checks
		// children, and that check highlights any attached children that block the detach.
		if (isAssemblyMode) {
			SetCanBeAttached ();
		} 
		else{
			SetCanBeDetached ();
		}

		SetSelection ();
	}

	// when deselect unit
	public void Deselect()
	{
		if (!Application.isPlaying)
			return;

		isSelected = false;

		// A part still animating stays enabled so that `Update` can finish the animation. Its look
		// is then set when the animation ends.
		if (!isDetachingAttaching) {
			enabled = false;

			if (isAssemblyMode) {
				SetObjectDetached ();
			} else {
				SetObjectsBase ();
			}
		}

		foreach (UnitBrinenex unit in GameLogic.Instance.carBrinenex.engineUnits) {
			if (unit.isAttached) {
				unit.SetObjectsBase ();
			}
		}
		foreach (UnitBrinenex unit in GameLogic.Instance.carBrinenex.bodyUnits) {
			if (unit.isAttached) {
				unit.SetObjectsBase ();
			}
		}
	}

	// only for initial config
	public void SetStatus(int status)
	{
	}

	// show this unit
	public void SetAttached()
	{
		// `Update` only stays active for a selected part, and all objects snap to their attached
		// positions.
		enabled = isSelected;
		
		SetVisibility (true);
		SetCollider (true);

		if (isSelected) {
			SetSelection ();
		} else {
			SetObjectsBase ();
		}

		foreach (UnitObjectBrinenex uo in objects) {
			uo.transf.localPosition = uo.posAttached;
		}

	}

	// hide this unit
	public void SetDetached()
	{
		enabled = false;

		// In assembly mode a detached part stays visible only when it can be attached now, so it
		// can be clicked. Otherwise its visibility is left unchanged. Outside assembly mode it is
		// hidden together with its collider.
		if (isAssemblyMode) {
			if (canBeAttached) {
				SetVisibility (true);
				SetCollider (true);
			}
		} 
		else {
			SetVisibility (false);
			SetCollider (false);
		}

		foreach (UnitObjectBrinenex uo in objects) {
			uo.transf.localPosition = uo.posAttached;
			uo.SetDetached();
		}
	}

	// toggle attach/detach animation
	[ContextMenu("ToggleAttachDetach")]
	private void ToggleAttachDetach()
	{
		if (Application.isPlaying) {
			// sync positions
			foreach (UnitObjectBrinenex uo in objects) {
				if (uo != null && uo.go) {
					// Rebuilds each detached pose from the attached pose plus the object's move
					// vector before the animation is played.
					uo.posDetached = uo.posAttached + uo.moveVec;
				}
			}
		}
		// An animDir of 1 means the last animation was a detach, so this toggle attaches, and the
		// other way round.
		SetAttachDetach(animDir == 1);
	}

	/// <summary>
	/// Searches the direct parents first, then recurses depth-first through each parent's own
	/// parents. It returns the nearest missing parent that is ready to be attached, or null if
	/// there is none.
	/// </summary>
	public UnitBrinenex GetFirstNeedAttached()
	{
		foreach (UnitBrinenex p in parents) { 
			if (!p.isAttached && p.canBeAttached) {
				return p;
			}
		}

		UnitBrinenex un = null;
		foreach (UnitBrinenex p in parents) { 
			un = p.GetFirstNeedAttached();
			if (un != null) {
				return un;
			}
		}

		return null;
	}

	/// <summary>
	/// True when every parent is attached, which includes a part with no parents. The first
	/// unattached parent makes it false.
	/// </summary>
	public void SetCanBeAttached()
	{
		canBeAttached = true;
		foreach (UnitBrinenex p in parents) { 
			if (!p.isAttached) {
				canBeAttached = false;
				return;
			}
		}
	}

	/// <summary>
	/// Each direct child's `SetCanBeDetached` is run before it is tested, which also highlights
	/// blocking descendants. The result is the first child that could come off now, or else the
	/// first such part found deeper in the child tree.
	/// </summary>
	public UnitBrinenex GetFirstNeedDetached()
	{
		foreach (UnitBrinenex c in childs) { 
			c.SetCanBeDetached ();
			if (c.isAttached && c.canBeDetached) {
				return c;
			}
		}

		UnitBrinenex un = null;
		foreach (UnitBrinenex c in childs) { 
			un = c.GetFirstNeedDetached();
			if (un != null) {
				return un;
			}
		}

		return null;
	}

	/// <summary>
	/// False while any direct child is still attached. Each attached child gets the need-detach
	/// look, and its own flag is worked out recursively down the tree.
	/// </summary>
	public void SetCanBeDetached()
	{
		canBeDetached = true;
		foreach (UnitBrinenex c in childs) { 
			if (c.isAttached) {
				c.SetObjectsNeedDetach ();
				c.SetCanBeDetached ();
				canBeDetached = false;
			}
		}
	}

	public void SetAssemblyMode(bool isAssemblyMode)
	{
		this.isAssemblyMode = isAssemblyMode;
		// Takes the current local positions as the attached pose. `SetAttached` and `SetDetached`
		// both leave objects at `posAttached`, so outside an animation this keeps the pose
		// unchanged.
		UpdateAttachDetachPos ();
		if (!isAttached) {
			SetDetached ();
		} else {
			SetAttached ();
		}
	}

	/// <summary>
	/// Reports whether any direct child of the given unit is still attached.
	/// </summary>
	private bool ChildrenNeedDetach(UnitBrinenex u)
	{
		bool bNeedDetach = false;
		foreach (UnitBrinenex c in u.childs) {
			if (c.isAttached) {
				bNeedDetach = true;
			}
		}
		return bNeedDetach;
	}
		
	[ContextMenu("TryDetach")]
	private void TryDetach()
	{
		if (!Application.isPlaying)
			return;

		if (!isAttached)
			return;

		// The detach flag is worked out again here, so the context-menu action uses the current
		// state of the children.
		SetCanBeDetached ();
		if (canBeDetached) {
			Detach ();
		}
	}

	public bool Attach()
	{
		if (!canBeAttached)
			return false;
		if (!isAssemblyMode)
			return false;
		if (!isAttached) {
			// Attaching is refused while the currently selected car part still has an attached
			// child that could be detached.
			if (MonoBehaviourSingleton<GameLogic>.Instance.carBrinenex.selectedUnit.GetFirstNeedDetached () != null) {
				return false;
			}

			enabled = true;
			isAttached = true;
			isSelected = false;
			SetAttachDetach (true);
			SetVisibility (true);

			Debug.Log("Attached UnitElem - remove from some list");
			// Once this part is attached, each child works out again whether all of its parents
			// now allow it to be attached.
			foreach (UnitBrinenex c in childs) {
				c.SetCanBeAttached ();
			}
			// Each successful attach adds one to the parts-replaced trophy counter and reports it
			// to the trophy manager.
			MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.trophyList[(int)TrophyType.PartsReplaceCount]++;
			ASingleton<TrophyManager>.Instance.OnTrophy(TrophyType.PartsReplaceCount);
			return true;
		} else {
			return false;
		}
	}

	[ContextMenu("Detach")]
	public bool Detach()
	{
		// Detaching works only in play mode, outside assembly mode, on an attached part that has
		// already passed `SetCanBeDetached`.
		if (!Application.isPlaying)
			return false;
		
		if (isAssemblyMode)
			return false;
		
		if (!canBeDetached)
			return false;
		
		if (!isAttached) {
			return false;
		}
		
		// Starting the animation sets `isAttached` to false, and `SetDetachedInfo` then updates
		// the attach flags of this part and its children.
		SetAttachDetach (false);
		SetCollider (false);
		isSelected = false;
		SetDetachedInfo ();
		
		// The warehouse receives the part data before its status is set to 0. After that, the part
		// on the car shows the detached look, and the change is saved.
		GameLogic.Instance.unitWarehouseStorage.AddUnitToStorage (unitData);
		unitData.unitStatus = 0;
		
		MonoBehaviourSingleton<PersistenceData>.Instance.Save ();
		return true;
	}

	public void SetDetachedInfo()
	{
		// A freshly removed part checks at once whether it can go back on, and none of its
		// children can be attached while it is missing.
		isAttached = false;
		SetCanBeAttached ();
		SetDetachedChilds ();
	}

	public void SetDetachedChilds()
	{
		foreach (UnitBrinenex c in childs) {
			c.canBeAttached = false;
		}
	}

	public void AttachWithoutCheck()
	{
		// Marks the part attached and snaps it into place, with no parent or mode checks and no
		// animation.
		isAttached = true;
		SetAttached ();
	}

	private void UpdateAttachDetachPos()
	{
		foreach (UnitObjectBrinenex uo in objects) {
			// Reads the current local position, so calling this mid-animation would record an
			// in-between pose as the attached one.
			uo.posAttached = uo.transf.localPosition;
			uo.posDetached = uo.posAttached + uo.moveVec;
		}
	}

	private void SetAttachDetach(bool attach)
	{
		SetVisibility (true);
		enabled = true;
		// Sets the animation direction and the final `isAttached` value before the animation
		// starts. `Update` only moves toward that final state.
		animDir = attach ? -1 : 1;
		isSelected = false;
		isAttached = attach;
		isDetachingAttaching = true;
		
		// The guard keeps the part in the global list at most once, even when animations are
		// restarted.
		if (!GameLogic.attachingDetechingUnits.Contains (this)) {
			GameLogic.attachingDetechingUnits.Add (this);
		}
		
		UpdateAttachDetachPos ();
		SetObjectsDetachAttach ();
	}

	public void AddRenderer(Renderer renderer)
	{
		if (renderer == null)
			return;		
		
		// An object is matched by its GameObject, so the same renderer is never added twice.
		UnitObjectBrinenex uo = objects.Find (delegate(UnitObjectBrinenex uo2) {
			return uo2.go == renderer.gameObject;
		});
		
		if (uo == null) {
			uo = new UnitObjectBrinenex(renderer);
			objects.Add (uo);
		}
		
		// Recurses into child renderers but stops at nested UnitBrinenex, which own their own
		// renderers.
		foreach (Transform t in renderer.transform) {
			if (t.GetComponent<UnitBrinenex> () == null) {
				AddRenderer (t.GetComponent<Renderer> ());
			}
		}
	}

	public void SetPosition()
	{
		for (int i = 0; i < objects.Count; ++i) {
			UnitObjectBrinenex uo = objects[i];
			// Snaps every object to the pose that matches the current `isAttached` value, with no
			// animation.
			uo.transf.localPosition = isAttached ? uo.posAttached : uo.posDetached;
		}
	}

	public void SetVisibility(bool active)
	{
		// Hiding the GameObject also stops `Update` and hides its children in the hierarchy.
		gameObject.SetActive (active);
	}

	public void SetCollider(bool state)
	{
		if (collision == null)
			return;
		
		collision.SetActive (state);
	}

	[ContextMenu("SetSelection")]
	private void SetSelection()
	{
		if (!Application.isPlaying)
			return;

		// In assembly mode only a missing part that can be attached gets the selected look.
		// Outside assembly mode the selected part always gets it.
		if (isAssemblyMode) {
			if(!isAttached && canBeAttached)
			{
				SetObjectsSelected ();
			}
		} else {
			SetObjectsSelected ();
		}
	}
	/// <summary>
	/// Turns condition into a damage amount in 0..1. Status 40 gives (100 - 40) / 100 = 0.6, while
	/// a status of 100 or more, or no data, gives 0.
	/// </summary>
	private float GetDestroFactor()
	{
		if (unitData != null && unitData.unitStatus < 100) {
			return (100f - unitData.unitStatus)/100f;
		}
		return 0f;
	}

	public void SetObjectsBase()
	{
		foreach (UnitObjectBrinenex uo in objects) {
			// Status 1 to 99 shows damage scaled by `GetDestroFactor`, and status 0 shows as
			// detached. A status of 100 or more, a negative status or missing data shows the base
			// look.
			if (unitData!=null && unitData.unitStatus>0 && unitData.unitStatus < 100) {
				uo.SetDestroyed(GetDestroFactor());
			} else if (unitData!=null && unitData.unitStatus==0) {
				uo.SetDetached();
			} else {
				uo.SetBase();
			}
		}
	}

	public void SetObjectsSelected()
	{
		foreach (UnitObjectBrinenex uo in objects) {
			uo.SetSelected ();
		}
	}

	public void ShowBrokenPart(bool show = true)
	{
		isShowBroken = show;
		if (isShowBroken) {
			// Only damaged parts, with status 1 to 99, get the to-fix look. Other parts keep their
			// current look.
			if (unitData != null && unitData.unitStatus > 0 && unitData.unitStatus < 100) {
				foreach (UnitObjectBrinenex uo in objects) {
					uo.SetToFix ();
				}
			}
		} else {
			SetObjectsBase ();
		}
	}

	public void SetObjectsDetachAttach()
	{
		foreach (UnitObjectBrinenex uo in objects) {
			// The same status bands as in `SetObjectsBase`, but with the looks used while a part
			// is being attached or detached.
			if (unitData != null && unitData.unitStatus > 0 && unitData.unitStatus < 100) {
				uo.SetNeedDetachDestro (GetDestroFactor());
			} else if (unitData != null && unitData.unitStatus == 0) {
				uo.SetDetached();
			} else {
				uo.SetDetachAttach ();
			}
		}
	}

	public void SetObjectsNeedDetach()
	{
		foreach (UnitObjectBrinenex uo in objects) {
			uo.SetNeedDetach ();
		}
	}

	public void SetObjectDetached()
	{
		foreach (UnitObjectBrinenex uo in objects) {
			uo.SetDetached ();
		}
	}

	public void SetBaseValues()
	{
		SetObjectsBase ();
		SetCollider (true);
		for (int i = 0; i < objects.Count; ++i) {
			UnitObjectBrinenex uo = objects[i];
			uo.transf.localPosition = uo.posAttached;
		}
		// The repair data is dropped once the part is back in its attached state.
		repairData = null;
	}

	public void UpdateChildren()
	{
		// Removes entries whose parts were destroyed, then adds only direct child transforms that
		// carry a `UnitBrinenex`. Deeper descendants are not added.
		childs.RemoveAll (delegate(UnitBrinenex c) {
			return c == null;
		});
		foreach (Transform t in transform) { 
			UnitBrinenex u = t.GetComponent<UnitBrinenex> ();
			if (u && !childs.Contains (u)) {
				childs.Add (u);
			}
		}
	}

	public void UpdateParents()
	{
		parents.RemoveAll (delegate(UnitBrinenex c) {
			return c == null;
		});

		Transform t = transform.parent;
		// Parents set by hand are kept; only an empty list is filled, with the nearest UnitBrinenex
		// ancestor.
		if (parents.Count > 0)
			return;
		
		for (; t; t = t.parent) {
			UnitBrinenex u = t.GetComponent<UnitBrinenex> ();
			if (u) {
				if (!parents.Contains (u)) {
					parents.Add (u);
				}
				break;
			}
		}
	}

	public void AddCollider()
	{
		// Does nothing if any direct child already has a collider of any type.
		foreach (Transform t in transform) {
			if (t.GetComponent<Collider> ())
				return;
		}

		GameObject go = new GameObject ("col");
		go.transform.SetParent (transform, false);

		BoxCollider bc = go.AddComponent<BoxCollider> ();
		// The new `ColliderInfo` points back to this part.
		ColliderInfo ci = go.AddComponent<ColliderInfo> ();
		ci.unit = this;

		this.collision = go;
	}

	public void UpdateCollider()
	{
		BoxCollider bc = null;
		ColliderInfo ci = null;

		foreach (Transform t in transform) {
			bc = t.GetComponent<BoxCollider> ();
			ci = t.GetComponent<ColliderInfo> ();
			if (bc != null && ci != null) {
				break;	
			}
		}

		// The first direct child that has both a `BoxCollider` and a `ColliderInfo` is linked to
		// this part and resized to fit all of its renderers.
		if (bc && ci) {
			ci.unit = this;
			collision = bc.gameObject;

			Bounds b = new Bounds ();
			foreach (UnitObjectBrinenex uo in objects) {
				if (uo.renderer) {
					// The bounds start with zero size, so the first renderer whose bounds have a
					// positive x size replaces them and later renderers extend them.
					if (b.size.x <= 0) {
						b = uo.renderer.bounds;
					} else {
						b.Encapsulate (uo.renderer.bounds);
					}
				}
			}

			// World-space bounds turned back into the collider space, sizes kept positive.
			Vector3 size = Quaternion.Inverse(bc.transform.rotation) * b.size;
			bc.size = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z));
			bc.center = bc.transform.InverseTransformPoint(b.center);
		}
	}
}
