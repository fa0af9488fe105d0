/*
 * Base behaviour for a control placed in the program list, acting mostly on its parent wrapper,
 * which is what gets moved, reordered and indented. Start takes over the wrapper's RectTransform,
 * records the wrapper's parent, indents it and subscribes to Controlboard events. Drag start moves
 * the wrapper onto the ControlBoard object, and drag end returns it to that recorded parent at the
 * drop slot and recomputes the indent. Update fades a trash-can overlay in while the control is
 * dragged outside the list, and calls OnSiblingIndexChanged when the wrapper's index changes
 * during a drag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Collections;
public class ActiveControlDraggable : ControlDraggable
{
    protected Transform wrapper;
    private CanvasGroup trashCan;
    public Action onDestroyed;
    private int previousSiblingIndex;
    private bool ignoreSiblingIndexChanges;
    protected override void Start()
    {
        base.Start();
        transform.localScale = onEnterScale;
        ScaleDown(initialScale, 0.1f);
        wrapper = transform.parent;
        previousSiblingIndex = wrapper.GetSiblingIndex();
        initialParent = wrapper.parent;
        rectTransform = wrapper.GetComponent<RectTransform>();
        CheckIfInsideBracket();
        Controlboard._instance.raycastState += SetCanvasGroupState;
        Controlboard._instance.removedControl += CheckIfInsideBracketNextFrame;

        trashCan = transform.Find("TrashCan").GetComponent<CanvasGroup>();
        trashCan.GetComponent<Image>().color = GetComponent<Image>().color;

        // For a control named If this tries the tutorial action PlacedIfControl; names with no
        // matching enum member trigger no tutorial step.
        if (control != null && Enum.TryParse("Placed" + control.Name + "Control", out LevelTutorial.UserAction action))
        {
            Controlboard._instance.nextTutorialIteration?.Invoke(action);
        }
        Controlboard._instance.ControlStartDrag += SetIgnoreSiblingChanges;
    }
    void SetIgnoreSiblingChanges()
    {
        ignoreSiblingIndexChanges = true;
        // Sibling-index changes in the next 10 frames, caused by a drag starting elsewhere, do not
        // count as reorders.
        Utility.WaitFrames(10, () => ignoreSiblingIndexChanges = false);

    }
    void CheckIfInsideBracketNextFrame()
    {
        // The event may fire after this object was destroyed; Unity's overloaded null check skips
        // it then.
        if (this != null)
        {
            // Waits a frame because Destroy only takes effect at the end of the frame, so the
            // removed control is gone before the indent is recomputed.
            StartCoroutine(WaitOneFrame(() =>
            {
                CheckIfInsideBracket();
            }));
        }
    }
    IEnumerator WaitOneFrame(Action action)
    {
        yield return 0;
        action.Invoke();
    }
    void SetCanvasGroupState(bool state)
    {
        wrapper.GetComponent<CanvasGroup>().blocksRaycasts = !state;
    }
    public void CheckIfInsideBracket()
    {
        UnTabControl();
        // Each opening control above this row whose bracket row lies below it adds one Tab, so
        // nesting depth sets the indent. For example, with the opener at 2, this row at 4 and the
        // bracket at 6, siblingIndex is 3, and at i = 2 bracketIndex 6 > 3 adds a Tab.
        int siblingIndex = wrapper.GetSiblingIndex() - 1;
        for (int i = siblingIndex; i >= 0; i--)
        {
            var child = Controlboard._instance.activeControlsContent.GetChild(i);
            if (child.GetComponentInChildren<ArgumentControlWithBracketDraggable>())
            {
                var bracket = child.GetComponentInChildren<ArgumentControlWithBracketDraggable>().bracket;
                // The closing row skips its own opener so it lines up with the opener instead of
                // being indented inside it.
                if (bracket != wrapper.gameObject)
                {
                    int bracketIndex = bracket.transform.GetSiblingIndex();
                    if (siblingIndex < bracketIndex)
                    {
                        TabControl();
                    }
                }
            }
        }
    }
    void TabControl()
    {
        var tab = (Instantiate(Resources.Load("Controls/Tab"), wrapper) as GameObject);
        tab.transform.SetSiblingIndex(0);
        tab.name = "Tab";
    }
    void UnTabControl()
    {
        for (int i = 0; i < wrapper.childCount; i++)
        {
            if (wrapper.GetChild(i).name == "Tab")
            {
                // Destroy is deferred to the end of the frame, so removing inside this index loop
                // does not shift the children still to visit.
                Destroy(wrapper.GetChild(i).gameObject);
            }
        }
    }
    public override void OnBeginDrag(PointerEventData data)
    {
        base.OnBeginDrag(data);
        offset = data.position - new Vector2(rectTransform.position.x, rectTransform.position.y);
        transform.parent.SetParent(GameObject.Find("ControlBoard").transform);
        transform.GetComponent<Image>().raycastTarget = false;
        StartCoroutine(ModifyChildPosition(rectTransform));
    }
    public override void OnEndDrag(PointerEventData data)
    {
        base.OnEndDrag(data);
        trashCan.alpha = 0;
        wrapper.SetParent(initialParent);
        rectTransform.position = Vector3.zero;
        transform.GetComponent<Image>().raycastTarget = true;
        // Without a tempChild the wrapper goes to the top of the list.
        int siblingIndex = tempChild != null ? tempChild.transform.GetSiblingIndex() : 0;
        wrapper.SetSiblingIndex(siblingIndex);
        CheckIfInsideBracket();
        if (!Controlboard._instance.RemoveExistingActiveControl(gameObject))
        {
            GameHandler._instance.PlaySound?.Invoke(FXAudioBehaviour.Sounds.PlacedControl);
        }
    }
    public override void OnDrag(PointerEventData data)
    {
        Vector3 pos = data.position - offset;
        rectTransform.position = pos;
    }
    protected override void Update()
    {
        base.Update();
        if (isDragging)
        {
            if (Controlboard._instance.mouseOverActiveControlsContent == false)
            {
                if (trashCan.alpha < 1)
                {
                    // At 8 per second the overlay fully fades in or out in about an eighth of a
                    // second.
                    trashCan.alpha += Time.deltaTime * 8;
                }
            }
            else
            {
                if (trashCan.alpha > 0)
                {
                    trashCan.alpha -= Time.deltaTime * 8;
                }
            }
        }
        if (Controlboard._instance.DraggingControl && !ignoreSiblingIndexChanges && previousSiblingIndex != wrapper.GetSiblingIndex())
        {
            OnSiblingIndexChanged();
            previousSiblingIndex = wrapper.GetSiblingIndex();
        }
    }
    public virtual void Dispose()
    {
        onDestroyed?.Invoke();
        Controlboard._instance.ControlStartDrag -= SetIgnoreSiblingChanges;
    }
    void OnDisable()
    {
        Controlboard._instance.raycastState -= SetCanvasGroupState;
        Controlboard._instance.removedControl -= CheckIfInsideBracketNextFrame;
    }
}
