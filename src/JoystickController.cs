/*
 * Turns pointer down, drag and up into a joystick reading. Down and each drag recompute
 * Coordinates from the pointer's offset to the object's position, then raise the events, and up
 * sets Coordinates back to zero before OnEndJoystickMovement. Down raises both the start and the
 * movement event, so movement listeners also get the first point.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An on-screen joystick: Coordinates is the touch's offset from its centre, at most 1 long.
/// </summary>
public class JoystickController : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public float radius = 1f;

    public Vector2 Coordinates { get; private set; }

    public event Action<JoystickController, Vector2> OnStartJoystickMovement;
    public event Action<JoystickController, Vector2> OnJoystickMovement;
    public event Action<JoystickController> OnEndJoystickMovement;

    public void OnPointerDown(PointerEventData eventData)
    {
        MoveTo(eventData.position);
        if (OnStartJoystickMovement != null) OnStartJoystickMovement(this, Coordinates);
        if (OnJoystickMovement != null) OnJoystickMovement(this, Coordinates);
    }

    public void OnDrag(PointerEventData eventData)
    {
        MoveTo(eventData.position);
        if (OnJoystickMovement != null) OnJoystickMovement(this, Coordinates);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Coordinates = Vector2.zero;
        if (OnEndJoystickMovement != null) OnEndJoystickMovement(this);
    }

    private void MoveTo(Vector2 point)
    {
        // The offset is divided by radius, and a reading longer than 1 is scaled back to length 1.
        // For example, with radius 2, a pointer 3 right and 4 up of the centre gives (1.5, 2),
        // which has length 2.5 and becomes (0.6, 0.8).
        Vector2 offset = (point - (Vector2)transform.position) * (1f / radius);
        Coordinates = offset.magnitude > 1f ? offset * (1f / offset.magnitude) : offset;
    }
}
