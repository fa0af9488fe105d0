/*
 * Limits the control board to object-type arguments ten frames after Start and moves to the first
 * tutorial window on Started. Every other action leaves the step unchanged. Closing reapplies the
 * object-type filter after the base class has restored the lists.
 */
using System.Linq;
using UnityEngine;

public class Level2Tutorial : LevelTutorial
{
    protected override void Start()
    {
        base.Start();
        // Show only normal arguments
        Utility.WaitFrames(10, () => Controlboard._instance.Arguments = Controlboard._instance.initArguments.Where(x => x.argumentType == Argument.ArgumentType.Object).ToArray());
    }

    protected override void NextTutorialIteration(UserAction action)
    {
        // Start next iteration, no action
        if (action.Equals(UserAction.Started)) base.NextTutorialIteration(action);
    }

    protected override void OnClose()
    {
        base.OnClose();
        Controlboard._instance.Arguments = Controlboard._instance.initArguments.Where(x =>  x.argumentType == Argument.ArgumentType.Object).ToArray();
    }
}
