/// <summary>
/// Shows the first window on Started, and moves on only when the control board is opened at step 0.
/// </summary>
public class Level4Tutorial : LevelTutorial
{
    protected override void NextTutorialIteration(UserAction action)
    {
        // Start first iteration, no action
        if (action.Equals(UserAction.Started)) base.NextTutorialIteration(action);

        if (action.Equals(UserAction.OpenControlBoard) && tutorialIteration == 0) base.NextTutorialIteration(action);
            
    }
}
