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
        get { return controlDraggable.transform.GetSiblingIndex(); }
    }

    public int EndIndex
    {
        get { return bracketObject.transform.GetSiblingIndex();}
    }
}
