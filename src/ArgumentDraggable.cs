/*
 * Base argument chip: takes its description from its Argument and, on release, raises the stop
 * event that controls listen to.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class ArgumentDraggable : Draggable
{
    public Argument argument;
    protected override void Start()
    {
        base.Start();
        description = argument.description;
    }
    public override void OnEndDrag(PointerEventData data)
    {
        Controlboard._instance.ArgumentStopDrag?.Invoke(this);
    }
}
