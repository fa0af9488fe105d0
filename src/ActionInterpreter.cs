using System;
using System.Linq;
using UnityEngine;

public class ActionInterpreter : Interpreter
{
    Interactable[] interactables;
    Action onFinished;

    public ActionInterpreter(Control control, Worker caller, Interactable[] interactables, Action onFinished) : base(caller, control)
    {
        this.interactables = interactables;
        this.onFinished = onFinished;

        if(control.maxParameters > 0 && control.arguments.Count == 0)
        {
            ExceptionHandler._instance.RuntimeError($"Control '{control.Name}' does not have any parameters", caller);
            return;
        }

        switch (control.Name)
        {
            case "Action":
                Action();
                break;
            case "GoTo":
                GoTo();
                break;
            case "Disassemble":
                Disassemble();
                break;
            case "Assemble":
                Assemble();
                break;
        }
    }

    private void Assemble()
    {
        string selection = control.arguments[0].name.ToLower();
        //Get the interactable selected, turn to lowercase because the id's are in lowercase
        Interactable interactableObject = (from x in interactables where x.Name.ToLower() == selection select x).FirstOrDefault();

        //If we cannot find the interactable, stop everything
        if (interactableObject == null)
        {
            ExceptionHandler._instance.RuntimeError($"Can't find object {selection}.", caller, ExceptionObject.ExceptionType.NullReferenceException);
            Controlboard._instance.nextTutorialIteration?.Invoke(LevelTutorial.UserAction.ActionError);
            return;
        }

        if (caller.PickedUpObject == null)
        {
            ExceptionHandler._instance.RuntimeError("Does not have an item picked up.", caller);
            return;
        }

        //If the caller has an object that has compute nodes
        if(caller.PickedUpObject.partIndex == -1)
        {
            ExceptionHandler._instance.RuntimeError($"Can't assemble object {caller.PickedUpObject.name}, doesn't have any parts to disassemble.", caller, ExceptionObject.ExceptionType.NullReferenceException);
            return;
        }
        else if((interactableObject as InteractablePickup)?.color != caller.PickedUpObject.color)
        {
            ExceptionHandler._instance.RuntimeError($"Can't assemble object {caller.PickedUpObject.name}, parts does not have the same color.", caller, ExceptionObject.ExceptionType.NullReferenceException);
            return;
        }

        //Do not need to call apr controller, because it is already called from the level controller, it is the same
        Utility.ExecuteCoroutine(caller.Move(interactableObject.transform.position, () =>
        {
            caller.Assemble(interactableObject as InteractablePickup, onFinished);
        }, interactableObject.stoppingDistance));
    }

    private void Disassemble()
    {
        if (caller.PickedUpObject == null)
        {
            ExceptionHandler._instance.RuntimeError("Does not have an item picked up.", caller);
            return;
        }

        //If the caller has an object that has compute nodes
        if (caller.PickedUpObject.transform.childCount < 2)
        {
            ExceptionHandler._instance.RuntimeError($"Can't disassemble object {caller.PickedUpObject.name}, doesn't have any parts to disassemble.", caller, ExceptionObject.ExceptionType.NullReferenceException);
            return;
        }

        //Disassemble the chunk
        caller.Disassemble(onFinished);
    }

    private void GoTo()
    {
        string selection = control.arguments[0].name;
        //Get the interactable selected 
        Interactable interactableObject = (from x in interactables where x.Name == selection select x).FirstOrDefault();

        //If we cannot find the interactable, stop everything
        if (interactableObject == null)
        {
            ExceptionHandler._instance.RuntimeError($"Can't find object {selection}.", caller, ExceptionObject.ExceptionType.NullReferenceException);
            Controlboard._instance.nextTutorialIteration?.Invoke(LevelTutorial.UserAction.ActionError);
            return;
        }

        //Do not need to call apr controller, because it is already called from the level controller, it is the same thread
        Utility.ExecuteCoroutine(caller.Move(interactableObject.transform.position, onFinished, interactableObject.stoppingDistance));
    }

    private void Action()
    {
        //Take the first parameter because its the name of the item
        string selection = control.arguments[0].name;
        //Get the interactable selected 
        Interactable interactableObject = (from x in interactables where x.Name == selection select x).FirstOrDefault();

        //If we cannot find the interactable, stop everything
        if (interactableObject == null)
        {
            ExceptionHandler._instance.RuntimeError($"Can't find object {selection}.", caller, ExceptionObject.ExceptionType.NullReferenceException);
            Controlboard._instance.nextTutorialIteration?.Invoke(LevelTutorial.UserAction.ActionError);
            return;
        }

        //Start the action on the interactable
        interactableObject.Interact(onFinished);
    }
}
