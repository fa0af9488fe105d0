/*
 * Control that accepts argument chips, holding them as children of its wrapper in sibling order.
 * When an argument drag starts, it adds a placeholder slot if it has room and moves that slot to
 * whichever of its own chips is hovered. On drop it instantiates the argument at the slot, then
 * validates the argument list a frame later. Validation replaces any previous exception with a new
 * one raised through ExceptionHandler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Linq;
using UnityEngine.EventSystems;
public class ArgumentControlDraggable : ActiveControlDraggable
{
    public GameObject activeParameterPrefab;
    public List<GameObject> parameterPrefabs = new List<GameObject>();
    public bool isElse;
    Vector3 initialParameterPrefabScale;
    int numberOfSelected;
    GameObject tempArgument;
    bool tempArgumentHovered;
    RectTransform argumentDragging;
    protected override void Start()
    {
        base.Start();
        // Else controls never listen for argument drags, so they get no placeholder.
        if (isElse) return;
        Controlboard._instance.ArgumentStartDrag += OnArgumentStartDrag;
        Controlboard._instance.ArgumentStopDrag += OnArgumentStopDrag;
    }
    void UpdateParameterPrefabs()
    {
        foreach (var item in parameterPrefabs)
        {
            // A parameter's trash can is usable only while more than one parameter exists.
            item.GetComponent<ParameterBehaviour>().CanUseTrashCan(parameterPrefabs.Count > 1);
        }
    }
    void SetText(string text)
    {
        activeParameterPrefab.transform.Find("ControlText").GetComponent<TextMeshProUGUI>().text = text;
    }

    void CreateTempArgument()
    {
        tempArgument = (Instantiate(Resources.Load("Controls/TempArgument")) as GameObject);
        // Passing false keeps the prefab's local layout instead of its world position.
        tempArgument.transform.SetParent(wrapper, false);
        tempArgument.GetComponent<Image>().enabled = true;
        // After parenting the placeholder is last; this index puts it just before the wrapper's
        // final two children.
        tempArgument.transform.SetSiblingIndex(wrapper.childCount - 3);
        // The enter and exit handlers flip tempArgumentHovered, which decides in
        // OnArgumentStopDrag whether the drop lands here.
        var trigger = tempArgument.AddComponent<EventTrigger>();
        EventTrigger.Entry pointerEnter = new EventTrigger.Entry();
        pointerEnter.eventID = EventTriggerType.PointerEnter;
        pointerEnter.callback.AddListener(OnMouseEnterTempArgument);
        EventTrigger.Entry pointerExit = new EventTrigger.Entry();
        pointerExit.eventID = EventTriggerType.PointerExit;
        pointerExit.callback.AddListener(OnMouseExitTempArgument);
        trigger.triggers.Add(pointerEnter);
        trigger.triggers.Add(pointerExit);
    }
    void OnMouseEnterTempArgument(BaseEventData arg0)
    {
        tempArgument.GetComponent<Image>().color = Color.green;
        tempArgumentHovered = true;
    }
    void OnMouseExitTempArgument(BaseEventData arg0)
    {
        tempArgument.GetComponent<Image>().color = Color.white;
        tempArgumentHovered = false;
    }
    public void OnArgumentStartDrag(RectTransform argumentDraggable)
    {
        // A full control adds no placeholder: with maxParameters 3 and three chips it returns. A
        // chip lifted from this control has already been moved to the canvas root, so it no longer
        // counts.
        if (wrapper.GetComponentsInChildren<ArgumentDraggable>().Length >= control.maxParameters)
        {
            return;
        }
        CreateTempArgument();
        argumentDragging = argumentDraggable;
        // Subscribed only for the length of the drag; OnArgumentStopDrag removes it.
        Controlboard._instance.OnActiveArgumentHovered += SetParameterSiblingIndex;
    }
    public void OnArgumentStopDrag(ArgumentDraggable argumentDraggable)
    {
        // Every such control receives the stop event, but only the one whose placeholder is under
        // the pointer inserts the argument, at the placeholder's index.
        if (tempArgumentHovered)
        {
            Controlboard._instance.InstantiateArgument(argumentDraggable.argument, true, wrapper, tempArgument.transform.GetSiblingIndex(), false);
            Controlboard._instance.nextTutorialIteration?.Invoke(LevelTutorial.UserAction.SelectedParameter);
            GameHandler._instance.PlaySound?.Invoke(FXAudioBehaviour.Sounds.PlacedControl);
        }
        Controlboard._instance.OnActiveArgumentHovered -= SetParameterSiblingIndex;
        tempArgumentHovered = false;
        argumentDragging = null;
        Destroy(tempArgument);

        // Checking a frame later lets the new argument instance appear and the placeholder's
        // deferred Destroy complete before the arguments are read.
        Utility.WaitFrames(1, () => CheckForException());
    }
    void SetParameterSiblingIndex(int siblingIndex, ActiveArgumentDraggable argumentDraggable)
    {
        // Only chips of this control move the placeholder, which takes over the hovered chip's
        // sibling index.
        if (wrapper.GetComponentsInChildren<ActiveArgumentDraggable>().Contains(argumentDraggable))
        {
            tempArgument.transform.SetSiblingIndex(siblingIndex);
        }
    }
    public override void Dispose()
    {
        base.Dispose();
        Controlboard._instance.ArgumentStartDrag -= OnArgumentStartDrag;
        Controlboard._instance.ArgumentStopDrag -= OnArgumentStopDrag;
    }
    ExceptionObject exception;
    void CheckForException()
    {
        List<Argument> arguments = GetArguments();
        string errorString = "";
        bool isError = false;
        // If conditions are checked as a pattern; every other control only checks each argument
        // type against control.validArguments.
        switch (control.Name)
        {
            case "If":
                // A plain group is operand, BoolOperator, operand, OR/AND, which is four items. A
                // % group is operand % operand, a non-logical item, operand, OR/AND, which is six
                // items, and extraModuloArguments adds the extra two to i. Example: x % 2 == 0 AND
                // y < 5 checks i = 0 and then i = 6.
                for (int i = 0; i < arguments.Count; i += 4)
                {
                    int extraModuloArguments = 0;
                    var variableOrInt1 = arguments[i];
                    if (variableOrInt1.argumentType != Argument.ArgumentType.Variable && variableOrInt1.argumentType != Argument.ArgumentType.Integer)
                    {
                        errorString = "A variable or an integer was expected in the if control, but got " + variableOrInt1.argumentType.ToString();
                        isError = true;
                        // Each break here leaves the for loop, not the switch, so the exception
                        // bookkeeping below still runs.
                        break;
                    }
                    // A list that ends partway through a group is not an error; checking stops at
                    // the first missing item.
                    if ((arguments.Count < i + 2))
                    {
                        break;
                    }
                    var boolOperator = arguments[i + 1];
                    if (boolOperator.argumentType != Argument.ArgumentType.BoolOperator)
                    {
                        errorString = "An operator was expected in the if control, but got " + boolOperator.argumentType.ToString();
                        isError = true;
                        break;
                    }
                    if ((arguments.Count < i + 3))
                    {
                        break;
                    }
                    var variableOrInt2 = arguments[i + 2];
                    if (variableOrInt2.argumentType != Argument.ArgumentType.Variable && variableOrInt2.argumentType != Argument.ArgumentType.Integer)
                    {
                        errorString = "A variable or an integer was expected in the if control, but got " + variableOrInt2.argumentType.ToString();
                        isError = true;
                        break;
                    }
                    if ((arguments.Count < i + 4))
                    {
                        break;
                    }
                    var logicalOperator1 = arguments[i + 3];
                    // && binds tighter than ||: a non-% group needs OR or AND here, while in a %
                    // group this item must be anything except OR or AND.
                    if (boolOperator.name != "%" && !logicalOperator1.name.Equals("OR") && !logicalOperator1.name.Equals("AND") || boolOperator.name == "%" && (logicalOperator1.name.Equals("OR") || logicalOperator1.name.Equals("AND")))
                    {
                        errorString = "An 'OR' operator or an 'AND' operator was expected in the if control, but got " + logicalOperator1.name;
                        isError = true;
                        break;
                    }
                    if (boolOperator.name.Equals("%"))
                    {
                        if ((arguments.Count < i + 5))
                        {
                            break;
                        }
                        var variableOrInt3 = arguments[i + 4];
                        if (variableOrInt3.argumentType != Argument.ArgumentType.Integer && variableOrInt3.argumentType != Argument.ArgumentType.Variable)
                        {
                            errorString = "A variable or an integer was expected in the if control, but got " + variableOrInt3.argumentType.ToString();
                            isError = true;
                            break;
                        }
                        extraModuloArguments++;
                        if ((arguments.Count < i + 6))
                        {
                            break;
                        }
                        var logicalOperator2 = arguments[i + 5];
                        if (!logicalOperator2.name.Equals("OR") && !logicalOperator2.name.Equals("AND"))
                        {
                            errorString = "An 'OR' operator or an 'AND' operator was expected in the if control, but got " + logicalOperator2.name;
                            isError = true;
                            break;
                        }
                        extraModuloArguments++;
                        i += extraModuloArguments;
                    }
                }
                if (exception != null)
                {
                    // Any earlier exception is removed first, so at most one from this control is
                    // shown.
                    ExceptionHandler._instance.RemoveException(ref exception);
                }
                if (isError)
                {
                    exception = ExceptionHandler._instance.CreateException(errorString, wrapper.transform, ExceptionObject.ExceptionType.CompilerError);
                }
                break;
            default:
                if (exception != null)
                {
                    ExceptionHandler._instance.RemoveException(ref exception);
                }
                foreach (var arg in arguments)
                {
                    var argType = arg.argumentType;
                    if (!control.validArguments.Contains(argType))
                    {
                        // Only the first invalid argument raises an exception, and its message is
                        // the same whatever the control.
                        exception = ExceptionHandler._instance.CreateException("Invalid argument inserted in 'Action'", wrapper.transform, ExceptionObject.ExceptionType.CompilerError);
                        break;
                    }
                }
                break;
        }
    }
    public List<Argument> GetArguments()
    {
        // Sorting by sibling index returns arguments in their on-screen order; an empty list
        // results when no chips are placed.
        return wrapper.GetComponentsInChildren<ArgumentDraggable>().OrderBy(x => x.transform.GetSiblingIndex()).Select(x => x.argument).ToList();
    }
}
