/*
 * Base for the level tutorials. Each child of this object is one window, and the windows are shown
 * in sibling order. Start subscribes NextTutorialIteration to the control board's event and fires
 * Started; subclasses override that method to advance only on the actions they expect. Each
 * advance hides the current window, shows the next one, wires its Close button to OnClose, and
 * adds a prefab whose arrows revisit windows up to the furthest one reached. Closing destroys the
 * tutorial, unsubscribes it and widens any board lists that are shorter than their initial lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelTutorial : MonoBehaviour
{
    public enum UserAction
    {
        Started,
        OpenControlBoard,
        Stop,
        Play,
        Pickup,
        SelectedParameter,
        PlacedActionControl,
        PlacedMPI_InitControl,
        PlacedMPI_FinalizeControl,
        PlacedMPI_BcastControl,
        PlacedIfControl,
        PlacedMPI_Comm_rankControl,
        ActionError,
    }

    /// <summary>
    /// Assigned in OnEnable, so it points at the tutorial that was enabled most recently.
    /// </summary>
    public static LevelTutorial _instance;

    /// <summary>
    /// -1 means no window has been shown yet, and the first advance makes it 0.
    /// </summary>
    public int tutorialIteration = -1;
    public bool active = true;
    protected GameObject activeTutorial;

    public Action tutorialCompleted;

    /// <summary>
    /// This is the furthest step reached by normal advancing, and it limits the right arrow.
    /// ForceIteration does not change it.
    /// </summary>
    private int highestIteration = 0;

    List<Transform> tutorialWindows = new List<Transform>();

    protected virtual void OnEnable()
    {
        _instance = this;
        for (int i = 0; i < transform.childCount; i++)
        {
            tutorialWindows.Add(transform.GetChild(i));
        }
    }

    protected virtual void Start()
    {
        Controlboard._instance.nextTutorialIteration += NextTutorialIteration;
        NextTutorialIteration(UserAction.Started);
    }

    protected virtual void OnClose()
    {
        if (activeTutorial.gameObject != null)
        {
            Destroy(activeTutorial.gameObject);
        }
        // Unity defers Destroy until the end of the frame, so the list restoration below still
        // runs on this object.
        Controlboard._instance.nextTutorialIteration -= NextTutorialIteration;
        Destroy(gameObject);

        // This only widens lists that are shorter than the initial ones. A subclass override can
        // narrow them again after calling base.
        if (Controlboard._instance.Arguments.Length < Controlboard._instance.initArguments.Length)
        {
            Controlboard._instance.Arguments = Controlboard._instance.initArguments;
        }
        if (Controlboard._instance.Controls.Length < Controlboard._instance.initControls.Length)
        {
            Controlboard._instance.Controls = Controlboard._instance.initControls;
        }
    }

    protected virtual void NextTutorialIteration(UserAction action)
    {
        // The current window is hidden before the active check, so after completion each incoming
        // action just hides the window.
        if (activeTutorial != null) activeTutorial.SetActive(false);

        if (!active) return;

        // For example, with 5 windows, step 4 is the last one. The next call sees 4 + 1 == 5 and
        // completes instead of indexing past the list.
        if (tutorialIteration + 1 == tutorialWindows.Count)
        {
            TutorialCompleted();
            return;
        }

        activeTutorial = tutorialWindows[++tutorialIteration].gameObject;
        activeTutorial.SetActive(true);
        activeTutorial.transform.Find("Close").GetComponent<StandardButton>().SetButtonActions((_) => OnClose(), null, null);
        highestIteration = Math.Max(highestIteration, tutorialIteration);
        InstantiateTutorialIteration();
    }

    void InstantiateTutorialIteration()
    {
        // The iterator goes under the window's "TutorialOptionsPos" child. ForceIteration deletes
        // child 0 there before it creates a new one.
        GameObject tutorialIterator = Instantiate(Resources.Load("Tutorial/TutorialIterator"), activeTutorial.transform.Find("TutorialOptionsPos")) as GameObject;
        tutorialIterator.transform.localPosition = Vector3.zero;
        // Add left and right functionality
        tutorialIterator.transform.Find("LeftButton").GetComponent<Button>().onClick.AddListener(() => ForceIteration(tutorialIteration - 1));
        tutorialIterator.transform.Find("RightButton").GetComponent<Button>().onClick.AddListener(() => ForceIteration(tutorialIteration + 1));
        // Disable if extreme case
        tutorialIterator.transform.Find("LeftButton").GetComponent<Button>().interactable = !(tutorialIteration == 0);
        // The right arrow is enabled only when a later window exists and has already been reached.
        // At step 2 with highestIteration 3, the test 3 > 3 is false, so the arrow is enabled.
        // With highestIteration 2, it is disabled.
        tutorialIterator.transform.Find("RightButton").GetComponent<Button>().interactable = !(tutorialIteration + 1 == tutorialWindows.Count || tutorialIteration + 1 > highestIteration);
    }

    void ForceIteration(int iteration)
    {
        // This jumps straight to a window without the subclass checks. Later actions are then
        // matched against this forced step.
        tutorialIteration = iteration;
        // Delete old iterator
        Destroy(activeTutorial.transform.Find("TutorialOptionsPos").GetChild(0).gameObject);
        // Active next tutorial iteration
        activeTutorial.SetActive(false);
        activeTutorial = tutorialWindows[tutorialIteration].gameObject;
        activeTutorial.SetActive(true);
        // Instantiate new tutorial
        InstantiateTutorialIteration();
    }

    protected virtual void TutorialCompleted()
    {
        // Once this is false, NextTutorialIteration only hides the current window and returns.
        active = false;
    }
}
