/*
 * Base for draggable control tiles: on start it copies the linked Control's description and
 * parameter into the tooltip fields. A drag marks the Controlboard as busy and puts a "Temp"
 * placeholder into the active controls list. While isDragging holds, ModifyChildPosition keeps
 * that placeholder at the slot matching the dragged item's height and removes it whenever the
 * pointer leaves the list. Ending the drag clears both flags and destroys the placeholder.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class ControlDraggable : Draggable
{
    public Control control;

    /// <summary>
    /// Placeholder inside activeControlsContent that marks where a drop would land; it is null
    /// while no placeholder exists.
    /// </summary>
    protected GameObject tempChild;

    protected override void Start()
    {
        base.Start();

        if(control == null)
        {
            return;
        }

        this.description = control.description;
        this.parameter = control.parameter;
    }

    public override void OnBeginDrag(PointerEventData data)
    {
        base.OnBeginDrag(data);

        Controlboard._instance.DraggingControl = true;
        isDragging = true;

        InstantiateTempChild();
    }

    void InstantiateTempChild()
    {
        tempChild = Instantiate(Resources.Load("Controls/Temp"), Controlboard._instance.activeControlsContent) as GameObject;
        tempChild.name = "Temp";
    }

    public override void OnEndDrag(PointerEventData data)
    {
        Controlboard._instance.DraggingControl = false;
        isDragging = false;

        if(tempChild != null)
        {
            Destroy(tempChild);
        }
    }

    /// <summary>
    /// The parameter shadows the Control field. Each pass, index starts at the last child slot and
    /// drops by one for each other child whose y minus 2 is below the dragged item's y. With 3
    /// other children, 2 of them lower, index is 3 - 2 = 1.
    /// </summary>
    protected IEnumerator ModifyChildPosition(RectTransform control)
    {
        while (isDragging)
        {
            if (!Controlboard._instance.mouseOverActiveControlsContent)
            {
                //Destory temp
                if (tempChild != null)
                    Destroy(tempChild);

                yield return 0;
                continue;
            }

            if(tempChild == null)
            {
                InstantiateTempChild();
            }

            // Yielding here makes the loop advance one frame per pass until OnEndDrag clears
            // isDragging.
            yield return 0;

            int index = Controlboard._instance.activeControlsContent.childCount - 1;

            for (int i = 0; i < Controlboard._instance.activeControlsContent.childCount; i++)
            {
                Transform child = Controlboard._instance.activeControlsContent.GetChild(i);

                if (child.gameObject == tempChild)
                    continue;

                if (control == null)
                    continue;

                if(child.GetComponent<RectTransform>().position.y - 2 < control.position.y)
                {
                    index--;
                }
            }

            if(tempChild != null)
                tempChild.transform.SetSiblingIndex(index);
        }
    }
}
