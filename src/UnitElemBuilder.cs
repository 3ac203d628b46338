using UnityEngine;


/// <summary>
/// Editor-time toggles for building part data on UnitBrinenex objects; only the fields are defined here.
/// </summary>
public class UnitElemBuilder : MonoBehaviour {
	public UnitDataManagerBrinenex unitDataManager;

	public bool updateAllChildren = false;
	public bool updateAllParents = false;
	public bool updateAllObjects = false;
	public bool add_update_collider = false;
	public bool updateAllMoveVec = false;
	[Space]
	[Tooltip("Naprawia nazwy wszystkim UnitBrinenex.")]
	public bool cleanNames = false;
	/// <summary>
	/// Preset names are matched against UnitBrinenex names.
	/// </summary>
	[Tooltip("Wymaga ustawionej referencji unitDataManager. Ustawia id we wszyskich UnitBrinenex na podstawie presetow z unitDataManager. Nazwa UnitBrinenex musi byc taka sama jak nazwa presetu. Jesli nie ma presetu o takiej nazwie, to stworzy nowy preset na podstawie nazwy UnitBrinenex. Nazwy presetow NIE musza byc rozdzielone '_'")]
	public bool includePartsFromGo = false;
	/// <summary>
	/// Parts sharing unitDataId are told apart by distinct SubId values.
	/// </summary>
	[Tooltip("Ustawia rozne SubId dla elementow, ktore maja takie samo unitDataId np. dla swiec zaplonowych")]
	public bool setSubIds = false;


}
