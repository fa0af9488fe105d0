using UnityEngine;

public class Bracket
{
    GameObject controlDraggable;
    GameObject bracketObject;

    public Bracket(GameObject bracketObject, GameObject controlDraggable)
    {
        this.bracketObject = bracketObject;
        this.controlDraggable = controlDraggable;
    }

    public int StartIndex
    {
        get { return RunIndex(controlDraggable.transform); }
    }

    public int EndIndex
    {
        get { return RunIndex(bracketObject.transform);}
    }

    // The place among the blocks that run: End blocks have no control and are left out of a run.
    static int RunIndex(Transform wrapper)
    {
        int index = 0;
        for (int i = 0; i < wrapper.GetSiblingIndex(); i++)
        {
            ControlDraggable draggable = wrapper.parent.GetChild(i).GetComponentInChildren<ControlDraggable>();
            if (draggable != null && draggable.control != null)
            {
                index++;
            }
        }
        return index;
    }
}
