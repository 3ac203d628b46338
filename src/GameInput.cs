using System;
using UnityEngine;

/// <summary>
/// Pointer input of the game. The one GameInput in the scene reads Input every frame into the
/// static state below. The pointer is the first touch while the screen is touched, otherwise the
/// mouse with button 0.
/// </summary>
public class GameInput : MonoBehaviour
{
    public delegate void DragEventHandler(Vector2 previousPosition, Vector2 currentPosition, int pointerID);

    /// <summary>
    /// Raised once a frame while the pointer is held and has moved since the last frame.
    /// </summary>
    public static event DragEventHandler PointerDrag;

    /// <summary>
    /// Raised while two touches pinch, with the change of their distance in pixels this frame.
    /// </summary>
    public static event Action<float> ZoomGesture;

    static bool isDown;
    static bool wentDown;
    static bool wentUp;
    static Vector3 position;

    public static bool GetDown()
    {
        return wentDown;
    }

    public static bool GetUp()
    {
        return wentUp;
    }

    public static bool IsDown()
    {
        return isDown;
    }

    public static Vector3 GetPosition()
    {
        return position;
    }

    /// <summary>
    /// The NGUI stand-in offers no hit test, so the pointer counts as over the UI while a popup
    /// window is open, that is while a window holds a back-button listener.
    /// </summary>
    public static bool GetOverUI()
    {
        return HardwareButtonService.HasListeners;
    }

    /// <summary>
    /// The touch's movement since the last frame.
    /// </summary>
    public static Vector2 FixedTouchDelta(Touch touch)
    {
        return touch.deltaPosition;
    }

    void Update()
    {
        bool wasDown = isDown;
        Vector3 previous = position;
        if (Input.touchCount > 0)
        {
            Vector2 touch = Input.GetTouch(0).position;
            isDown = true;
            position = new Vector3(touch.x, touch.y, 0f);
        }
        else
        {
            isDown = Input.GetMouseButton(0);
            position = Input.mousePosition;
        }
        wentDown = isDown && !wasDown;
        wentUp = !isDown && wasDown;

        if (isDown && wasDown && (position.x != previous.x || position.y != previous.y) && PointerDrag != null)
        {
            PointerDrag(new Vector2(previous.x, previous.y), new Vector2(position.x, position.y), 0);
        }

        if (Input.touchCount == 2 && ZoomGesture != null)
        {
            Touch first = Input.GetTouch(0);
            Touch second = Input.GetTouch(1);
            float distance = (first.position - second.position).magnitude;
            float lastDistance = ((first.position - FixedTouchDelta(first)) - (second.position - FixedTouchDelta(second))).magnitude;
            if (distance != lastDistance)
            {
                ZoomGesture(distance - lastDistance);
            }
        }
    }
}
