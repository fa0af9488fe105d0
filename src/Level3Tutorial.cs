/*
 * Walks the third level's tutorial from an action error on a restricted board to placing MPI
 * controls. Start shows only the "Crate" argument and the "Action" control. Opening the board at
 * step 2 restores every control and shows Crate plus all non-object arguments. The Pickup at step
 * 6 restores every argument. Each branch needs both the matching action and the current step.
 */
using System.Linq;
using UnityEngine;

public class Level3Tutorial : LevelTutorial
{
    protected override void Start()
    {
        base.Start();
        // Show only blueprint objects and Action control
        Utility.WaitFrames(10, () =>
        {
            // These run ten frames after Start, so both filters replace whatever lists the board
            // set up in those frames.
            Controlboard._instance.Arguments = Controlboard._instance.initArguments.Where(x =>  x.name == "Crate").ToArray();
            Controlboard._instance.Controls = Controlboard._instance.initControls.Where(x =>  x.Name == "Action").ToArray();
        });
    }

    protected override void NextTutorialIteration(UserAction action)
    {
        if(action == UserAction.Started)  base.NextTutorialIteration(action);

        // This is not chained to the Started check. Started moves the step from -1 to 0, but this
        // condition still fails because the action is Started.
        if (action == UserAction.ActionError && tutorialIteration == 0) base.NextTutorialIteration(action);

        else if (action == UserAction.Stop && tutorialIteration == 1)
        {
            base.NextTutorialIteration(action);
        }

        else if (action == UserAction.OpenControlBoard && tutorialIteration == 2)
        {
            Controlboard._instance.Controls = Controlboard._instance.initControls;
            // The filter passes an object argument named Crate, drops every other object argument
            // and passes every non-object argument.
            Controlboard._instance.Arguments = Controlboard._instance.initArguments.Where(x =>
                (x.argumentType == Argument.ArgumentType.Object && x.name == "Crate") ||
                x.argumentType != Argument.ArgumentType.Object).ToArray();
            base.NextTutorialIteration(action);
        }

        else if (action == UserAction.PlacedMPI_InitControl && tutorialIteration == 3)
        {
            base.NextTutorialIteration(action);
        }
        else if (action == UserAction.PlacedMPI_FinalizeControl && tutorialIteration == 4)
        {
            base.NextTutorialIteration(action);
        }
        else if (action == UserAction.PlacedMPI_Comm_rankControl && tutorialIteration == 5)
        {
            base.NextTutorialIteration(action);
        }
        else if (action == UserAction.Pickup && tutorialIteration == 6)
        {
            // The base call that follows moves to step 7, or completes the tutorial if step 6 was
            // the last window.
            Controlboard._instance.Arguments = Controlboard._instance.initArguments;
            base.NextTutorialIteration(action);
        }
    }
}
