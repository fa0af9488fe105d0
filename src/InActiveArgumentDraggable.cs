/*
 * Palette entry for an argument. It pulses when the argument's levelAccess equals the current
 * level. Dragging spawns a copy under the root that follows the mouse and is announced through
 * ArgumentStartDrag. The copy stops catching raycasts so that targets beneath the pointer still
 * receive events, and it is destroyed when the drag ends.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InActiveArgumentDraggable : ArgumentDraggable
{
    bool disabled;

    ActiveControlDraggable controlSubscribedTo;

    protected override void Start()
    {
        base.Start();

        if (argument.levelAccess == GameHandler._instance.currentLevel)
        {
            Highlighted();
        }
    }

    public override void OnBeginDrag(PointerEventData data)
    {
        base.OnBeginDrag(data);

        selectedObjectPrefab = Controlboard._instance.InstantiateArgument(argument, false, transform.root).GetComponent<RectTransform>();

        Controlboard._instance.ArgumentStartDrag?.Invoke(selectedObjectPrefab);

        selectedObjectPrefab.GetComponent<Image>().raycastTarget = false;
    }

    public override void OnEndDrag(PointerEventData data)
    {
        base.OnEndDrag(data);

        Destroy(selectedObjectPrefab.gameObject);
    }

    protected override void Update()
    {
        base.Update();

        if (selectedObjectPrefab != null)
        {
            selectedObjectPrefab.transform.position = Input.mousePosition;
        }
    }
}
