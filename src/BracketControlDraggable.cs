/*
 * Closing row of a block, paired with the opening control in parent; dragging it redraws their
 * curve, and disposing it also disposes and destroys the opener.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BracketControlDraggable : ActiveControlDraggable
{
    public ArgumentControlWithBracketDraggable parent;
    ExceptionObject exception;
    public override void OnEndDrag(PointerEventData data)
    {
        base.OnEndDrag(data);
        StartCoroutine(parent.EndDrag());
        CheckForException();
        // Moving the closing row changes which rows fall inside the block, so all other rows
        // re-indent.
        foreach (var control in Controlboard._instance.activeControlsContent.GetComponentsInChildren<ActiveControlDraggable>())
        {
            if (control.gameObject != gameObject)
            {
                control.CheckIfInsideBracket();
            }
        }
    }
    public void CheckForException()
    {
        // An End above its opener raises one exception, kept until the order is correct again. For
        // example, the opener at 5 and this row at 3 is an error, while the opener at 3 and this
        // row at 5 clears it.
        if (parent.transform.parent.GetSiblingIndex() > wrapper.transform.GetSiblingIndex())
        {
            if (exception == null)
            {
                exception = ExceptionHandler._instance.CreateException("The 'End' control must be under an 'If' control.", wrapper.transform, ExceptionObject.ExceptionType.CompilerError);
            }
        }
        else
        {
            RemoveException();
        }
    }
    public override void OnDrag(PointerEventData data)
    {
        base.OnDrag(data);
        parent.OnDrag();
    }
    public override void OnSiblingIndexChanged()
    {
        base.OnSiblingIndexChanged();
        StartCoroutine(parent.EndDrag());
    }
    public override void Dispose()
    {
        base.Dispose();
        parent.Dispose();
        Destroy(parent.transform.parent.gameObject);
    }
    public void RemoveException()
    {
        if (exception != null)
        {
            ExceptionHandler._instance.RemoveException(ref exception);
        }
    }
}
