/*
 * Palette entry for a control: dragging shows a mouse-following copy while the placeholder tracks
 * the drop slot, and releasing inserts an active control at the placeholder's index. A control
 * marked single is greyed and blocked after placement until the placed instance reports its
 * destruction.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InActiveControlDraggable : ControlDraggable
{
    bool disabled;

    ActiveControlDraggable controlSubscribedTo;

    protected override void Start()
    {
        base.Start();

        if(control.levelAccess == GameHandler._instance.currentLevel)
        {
            Highlighted();
        }
    }

    public override void OnBeginDrag(PointerEventData data)
    {
        if (disabled)
            return;

        base.OnBeginDrag(data);

        

        selectedObjectPrefab = Controlboard._instance.InstantiateControl(control, transform.root, false).GetComponent<RectTransform>();
        selectedObjectPrefab.GetComponent<Image>().raycastTarget = false;

        StartCoroutine(ModifyChildPosition(selectedObjectPrefab));
    }

    public override void OnEndDrag(PointerEventData data)
    {
        if (disabled)
            return;

        base.OnEndDrag(data);

        // base.OnEndDrag has already called Destroy on the placeholder, but Destroy is deferred to
        // the end of the frame, so its index is still readable here. If the pointer left the list
        // in an earlier frame, the placeholder is gone and index 0 is used.
        int index = tempChild != null ? tempChild.transform.GetSiblingIndex() : 0;

        GameObject newControl = Controlboard._instance.InstantiateActiveControl(control, Controlboard._instance.activeControlsContent, index);

        Destroy(selectedObjectPrefab.gameObject);

        // A null result means nothing was placed, so there is no sound and no disabling.
        if (newControl != null)
        {
            GameHandler._instance.PlaySound?.Invoke(FXAudioBehaviour.Sounds.PlacedControl);
        }

        if (control.single && newControl != null)
        {
            Disable();
            controlSubscribedTo = newControl.GetComponent<ActiveControlDraggable>();
            controlSubscribedTo.onDestroyed += UnDisable;
        }

    }

    protected override void Update()
    {
        // Returning before base.Update also stops the tooltip while the entry is disabled.
        if (disabled)
            return;

        base.Update();


        if (selectedObjectPrefab != null)
        {
            selectedObjectPrefab.transform.position = Input.mousePosition;
        }
    }

    /// <summary>
    /// Half alpha marks the entry as used; the disabled flag blocks drags, hover and Update.
    /// </summary>
    void Disable()
    {
        disabled = true;
        var color = GetComponent<Image>().color;
        color.a = 0.5f;
        GetComponent<Image>().color = color;
    }

    void UnDisable()
    {
        disabled = false;
        var color = GetComponent<Image>().color;
        color.a = 1;
        GetComponent<Image>().color = color;

        // Unsubscribing means the placed control's event no longer refers to this entry.
        controlSubscribedTo.onDestroyed -= UnDisable;
        controlSubscribedTo = null;
    }

    public override void OnPointerEnter(PointerEventData data)
    {
        if (disabled)
            return;

        base.OnPointerEnter(data);
    }
}
