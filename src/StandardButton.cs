/*
 * Adds scale feedback to a ClickableUI. The button grows to 115% of its starting scale on hover,
 * shrinks to 85% while pressed, and returns to the starting scale on release or exit, with each
 * tween lasting 0.1 seconds. Each handler does nothing while Interactable is false.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StandardButton : ClickableUI, IPointerDownHandler, IPointerUpHandler
{
    private Vector3 startScale;

    private void Start()
    {
        // The starting scale is captured once in Start, so later outside changes to the scale are
        // not picked up.
        startScale = transform.localScale;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (!Interactable) return;
        base.OnPointerEnter(eventData);
        transform.DOScale(startScale * 1.15f, 0.1f);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (!Interactable) return;
        base.OnPointerExit(eventData);
        transform.DOScale(startScale, 0.1f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!Interactable) return;
        transform.DOScale(startScale, 0.1f);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!Interactable) return;
        transform.DOScale(startScale * 0.85f, 0.1f);
    }
}
