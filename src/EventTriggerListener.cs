/*
 * Hands an object's pointer events to delegates: click, down, up, and the drag's event data.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : EventTrigger
{
    public delegate void VoidDel(GameObject go);
    public delegate void PointDel(PointerEventData eventData);

    public VoidDel onClick;
    public VoidDel onDown;
    public VoidDel onUp;
    public PointDel onDragPoint;

    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
            onClick(gameObject);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
            onDown(gameObject);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
            onUp(gameObject);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (onDragPoint != null)
            onDragPoint(eventData);
    }
}
