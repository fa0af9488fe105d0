/*
 * Drags an argument chip already placed in a control: the chip lifts to the canvas root during the
 * drag and is destroyed on release, after the stop event lets a control re-create it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class ActiveArgumentDraggable : ArgumentDraggable
{
    public override void OnBeginDrag(PointerEventData data)
    {
        offset = data.position - new Vector2(rectTransform.position.x, rectTransform.position.y);
        transform.SetParent(transform.root);
        GetComponent<Image>().raycastTarget = false;
        Controlboard._instance.ArgumentStartDrag?.Invoke(GetComponent<RectTransform>());
    }
    public override void OnEndDrag(PointerEventData data)
    {
        base.OnEndDrag(data);
        Destroy(gameObject);
    }
    public override void OnPointerEnter(PointerEventData data)
    {
        base.OnPointerEnter(data);
        // Reports this chip's slot so the owning control can move its drop placeholder there.
        Controlboard._instance.OnActiveArgumentHovered?.Invoke(transform.GetSiblingIndex(), this);
    }

    public override void OnDrag(PointerEventData data)
    {
        Vector3 pos = data.position - offset;
        rectTransform.position = pos;
    }
}
