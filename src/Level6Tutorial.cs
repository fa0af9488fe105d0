/// <summary>
/// Shows the first window on Started, and advances only when PlacedMPI_BcastControl arrives at step
/// 0.
/// </summary>
public class Level6Tutorial : LevelTutorial
{
    protected override void NextTutorialIteration(UserAction action)
    {
        // Start first iteration, no action
        if (action == UserAction.Started) base.NextTutorialIteration(action);

        if (action.Equals(UserAction.PlacedMPI_BcastControl) && tutorialIteration == 0) base.NextTutorialIteration(action);
    }
}
