/*
 * Drives the first level's tutorial by narrowing the control board's argument list and by
 * advancing the base window sequence only when the expected action arrives at the expected step.
 * Start leaves only the "Crate" argument visible. The reset after Stop widens the list to
 * object-type arguments and changes Crate's levelAccess. Closing keeps object-type arguments only.
 * Several steps reparent the active window under the board's "Panels" child.
 */
using System.Linq;
using UnityEngine;

public class Level1Tutorial : LevelTutorial
{
    protected override void Start()
    {
        base.Start();
        // Show only blueprint objects
        Utility.WaitFrames(10, () =>  Controlboard._instance.Arguments = Controlboard._instance.initArguments.Where(x =>  x.name == "Crate").ToArray());
    }

    protected override void NextTutorialIteration(UserAction action)
    {
        // This check stands apart from the else-if chain below. After it moves the step from -1 to
        // 0, the later checks still run, but none of them match Started.
        if (action.Equals(UserAction.Started)) base.NextTutorialIteration(action);

        //Open Controlboard
        if (tutorialIteration == 0 && action.Equals(UserAction.OpenControlBoard))
        {
            base.NextTutorialIteration(action);
            // The reparenting waits one second and checks for null first. It moves whatever window
            // is active at that moment.
            Utility.WaitSeconds(1f, () =>
            {
                if (activeTutorial != null)
                    activeTutorial.transform.SetParent(Controlboard._instance.transform.Find("Panels"));
            });
        }

        // This is not chained to the step-0 block. That block can raise the step to 1 in the same
        // call, but this branch needs PlacedActionControl, so one action never advances twice.
        if (tutorialIteration == 1 && action.Equals(UserAction.PlacedActionControl))
        {
            base.NextTutorialIteration(action);
            activeTutorial.transform.SetParent(Controlboard._instance.transform.Find("Panels"));
        }

        else if (tutorialIteration == 2 && action.Equals(UserAction.SelectedParameter))
        {
            base.NextTutorialIteration(action);
            activeTutorial.transform.SetParent(Controlboard._instance.transform.Find("Panels"));
        }

        // Check if user pressed play
        else if (tutorialIteration == 3 && action.Equals(UserAction.Play))
        {
            // At step 3, Play only hides the window without advancing. The Pickup that follows
            // moves the tutorial on to step 4.
            activeTutorial.gameObject.SetActive(false);
        }
        else if (tutorialIteration == 3 && action.Equals(UserAction.Pickup))
        {
            base.NextTutorialIteration(action);
        }

        // Check if user pressed stop to reset
        else if (tutorialIteration == 4 && action.Equals(UserAction.Stop))
        {
            base.NextTutorialIteration(action);
            Controlboard._instance.Arguments = Controlboard._instance.initArguments.Where(x =>  x.argumentType == Argument.ArgumentType.Object).ToArray();
            // This needs a "Crate" argument of object type to be in the new list, because the
            // result of FirstOrDefault is used directly.
            Controlboard._instance.Arguments.FirstOrDefault(x =>  x.name == "Crate").levelAccess = int.MinValue;
        }

        else if (tutorialIteration == 5 && action.Equals(UserAction.OpenControlBoard))
        {
            base.NextTutorialIteration(action);
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        // base.OnClose runs first and restores the full argument list whenever the current list is
        // shorter. This line then narrows the list back to object-type arguments.
        Controlboard._instance.Arguments = Controlboard._instance.initArguments.Where(x =>  x.argumentType == Argument.ArgumentType.Object).ToArray();
    }

    protected override void TutorialCompleted()
    {
        base.TutorialCompleted();
    }
}
