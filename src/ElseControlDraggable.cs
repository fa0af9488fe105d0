/// <summary>
/// Keeps an 'Else' control valid when isElse is set and a wrapper exists. At Start, and one frame
/// after each drag ends, it checks that the wrapper's previous sibling holds a
/// BracketControlDraggable. If the wrapper is first or that check fails, it registers one compiler
/// error with ExceptionHandler, never a second while one exists, and sets control.arguments to
/// null. Once valid, the error is removed and the field nulled through the ref call. Hover scaling
/// and tooltips are turned off.
/// </summary>
public class ElseControlDraggable : ArgumentControlWithBracketDraggable
{
    ExceptionObject exception;
    protected override void Start()
    {
        base.Start();

        CheckForException();
    }
    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData data)
    {
        base.OnEndDrag(data);


        Utility.WaitFrames(1, () =>
        {
            CheckForException();
        });


    }

    public void CheckForException()
    {
        if (!isElse || wrapper == null) return;

        if(wrapper.transform.GetSiblingIndex() == 0)
        {
            CreateException("Must have an 'End' control before 'Else' control.");
            return;
        }

        if (!wrapper.parent.GetChild(wrapper.transform.GetSiblingIndex() - 1).GetComponentInChildren<BracketControlDraggable>())
        {
            CreateException("Must have an 'End' control before 'Else' control.");
            return;
        }

        if (exception != null)
            ExceptionHandler._instance.RemoveException(ref exception);
    }

    private void CreateException(string description)
    {
        if(exception == null)
            exception = ExceptionHandler._instance.CreateException(description, wrapper.transform, ExceptionObject.ExceptionType.CompilerError);

        control.arguments = null;
    }

    public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData data)
    {
        
    }

    public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData data)
    {
      
    }

    protected override void InstantiateDescriptionPrefab()
    {
      
    }
}
