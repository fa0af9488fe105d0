/*
 * Shows only the first window: Started moves the step from -1 to 0, and later actions are ignored.
 */
using UnityEngine;

public class Level5Tutorial : LevelTutorial
{
    protected override void NextTutorialIteration(UserAction action)
    {
        // Start first iteration, no action
        if (action.Equals(UserAction.Started)) { base.NextTutorialIteration(action); }
    }
}
