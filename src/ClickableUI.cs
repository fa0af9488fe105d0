/*
 * A pointer-event component that forwards click, enter and exit events on its own transform to
 * callbacks set through SetButtonActions, and drops all three while Interactable is false. The
 * Interactable setter also dims the object through a CanvasGroup, adding one if none exists, so
 * the disabled state is visible as well as enforced.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickableUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    bool interactable = true;
    public bool Interactable
    {
        get { return interactable;  }
        set
        {
            // The CanvasGroup is added on first use, so any later GetComponent here finds one.
            if (!GetComponent<CanvasGroup>())
            {
                gameObject.AddComponent<CanvasGroup>();
            }

            if (value == false)
            {
                // A quarter opacity marks the disabled state; true restores full opacity.
                GetComponent<CanvasGroup>().alpha = 0.25f;
            }
            else
            {
                GetComponent<CanvasGroup>().alpha = 1f;
            }

            interactable = value;
        }
    }

    System.Action<Transform> OnPointerClickedAction;
    System.Action<Transform> OnPointerEnterAction;
    System.Action<Transform> OnPointerExitAction;

    public void SetButtonActions(Action<Transform> onPointerClickedAction, Action<Transform> onPointerEnterAction = null, Action<Transform> onPointerExitAction = null)
    {
        // All three callbacks are replaced on every call, so any callback left out becomes null
        // and that event is then ignored.
        OnPointerClickedAction = onPointerClickedAction;
        OnPointerEnterAction = onPointerEnterAction;
        OnPointerExitAction = onPointerExitAction;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (!Interactable) return;
       OnPointerClickedAction?.Invoke(transform);
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (!Interactable) return;
        OnPointerEnterAction?.Invoke(transform);
    }

   public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (!Interactable) return;
        OnPointerExitAction?.Invoke(transform);
    }
}
