using UnityEngine;

/// <summary>
/// Holds no behaviour; the deliver handler does nothing.
/// </summary>
public class UIMapSpinPopup : MonoBehaviour {
    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
    }

    public void OnDeliverCarClick() {

    }
}
