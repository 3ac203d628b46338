using UnityEngine;

/// <summary>
/// Holds a car number and has no behaviour.
/// </summary>
public class UIBidButton : MonoBehaviour
{
    public int car;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
