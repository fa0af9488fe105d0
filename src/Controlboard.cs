/*
 * Runs the coding panel: it loads block and argument definitions from JSON resources, fills the
 * sidebar with the ones unlocked at the current level, and builds placed blocks, End brackets and
 * line numbers in the active program area. Pointer-enter and pointer-exit flags decide whether a
 * drop creates or removes a block. Play gathers the placed blocks in the order of their wrappers,
 * writes each one's arguments into its Control and passes the list to GameHandler and StartGame;
 * Stop disposes every IDisposable behaviour in the scene. Setup runs over two steps: Awake looks
 * up scene objects by name, and LateStart loads data and wires buttons one frame later.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Controlboard : MonoBehaviour
{
    #region Variables
    public Control[] initControls;
    Control[] controls;
    public Control[] Controls
    {
        get { return controls; }
        set
        {
            // Filters by levelAccess against the current level before building the sidebar, so the
            // field only ever holds blocks unlocked at that level.
            controls = value.Where(x => x.levelAccess <= GameHandler._instance.currentLevel).ToArray();
            InstantiateControls(controls);
        }
    }
    public Argument[] initArguments;
    Argument[] arguments;
    public Argument[] Arguments
    {
        get { return arguments; }
        // Unlike Controls, this setter does no level filtering; PopulateArguments filters before
        // assigning.
        set { arguments = value; InstantiateArguments(value); }
    }

    Transform objectArgumentsContent;
    Transform variableArgumentsContent;
    Transform operatorArgumentsContent;
    Transform integerArgumentsContent;
    Transform argumentsContent;
    public Transform controlsParent, sideBar, activeControlsContent;
    Transform codeLineParent;
    Image viewPort;
    public bool mouseOverActiveControlsContent;
    public bool mouseOverSidebar;
    public int totalWorkers = 4;
    public static Controlboard _instance;
    public System.Action<List<Control>> StartGame;
    bool gameStarted;

    bool draggingControl;
    /// <summary>
    /// ControlStartDrag fires on every assignment, true or false. While a drag is under way the
    /// viewport's Image stops taking raycasts, so pointer events reach the objects below it, and
    /// raycastState passes the same flag on.
    /// </summary>
    public bool DraggingControl { get { return draggingControl; } set { ControlStartDrag?.Invoke();  draggingControl = value; viewPort.raycastTarget = !value; raycastState?.Invoke(value); } }
    public System.Action<bool> raycastState;

    public System.Action removedControl;
    public System.Action<LevelTutorial.UserAction> nextTutorialIteration;

    ControlsWrapper controlsWrapper;
    ArgumentsWrapper argumentsWrapper;
    bool controlboardOpen;

    StandardButton openControlboardButton;

    public System.Action<RectTransform> ArgumentStartDrag;
    public System.Action<ArgumentDraggable> ArgumentStopDrag;
    public System.Action<int, ActiveArgumentDraggable> OnActiveArgumentHovered;
    public System.Action ControlStartDrag;
    #endregion

    #region Initialisation
    /// <summary>
    /// Each lookup is by name or path, so the scene must hold objects with exactly these names; a
    /// missing one makes .transform throw here.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        codeLineParent = GameObject.Find("CodeLines").transform;
        activeControlsContent = GameObject.Find("ActiveControlsContent").transform;
        controlsParent = GameObject.Find("Sidebar/ControlsScrollView/Viewport/ControlsContent").transform;
        viewPort = GameObject.Find("ActiveControlsScroll/Viewport").GetComponent<Image>();
        sideBar = GameObject.Find("Sidebar").transform;

        operatorArgumentsContent = GameObject.Find("OperatorsContent").transform;
        variableArgumentsContent = GameObject.Find("VariablesContent").transform;
        objectArgumentsContent = GameObject.Find("ObjectsContent").transform;
        integerArgumentsContent = GameObject.Find("IntegersContent").transform;
        argumentsContent = GameObject.Find("ArgumentsContent").transform;
    }

    void Start()
    {
        StartCoroutine(LateStart());

    }

    IEnumerator LateStart()
    {
        // Yielding once lets every other object's Awake and Start run first, so
        // GameHandler._instance, ExceptionHandler._instance and the scene's Interactable objects
        // exist before data is loaded and listeners are wired.
        yield return 0;
        LoadJSONFiles();
        InitializeTriggers();
        SetListeners();
    }

    private void SetListeners()
    {
        GameObject.Find("PlayButton").GetComponent<Button>().onClick.AddListener(PlayOrStop);
        GameObject.Find("PauseButton").GetComponent<SelectButton>().onClick = Pause;
        GameObject.Find("FastForwardButton").GetComponent<SelectButton>().onClick = FastForward;

        openControlboardButton = GameObject.Find("OpenControlboardButton").GetComponent<StandardButton>();
        GameObject.Find("CloseControlboardButton").GetComponent<StandardButton>().SetButtonActions((t) => OpenOrCloseControlboard());
        openControlboardButton.SetButtonActions((e)=>OpenOrCloseControlboard());
        ExceptionHandler._instance.runTimeErrorOccured += RunTimeErrorOccured;
    }

    void OpenOrCloseControlboard()
    {  
        if (!controlboardOpen)
        {
            // The panel slides to x = -456 over a quarter second; closing moves it to 1500, and
            // the open button is hidden only while the panel is open.
            transform.Find("Panels").GetComponent<RectTransform>().DOAnchorPos3DX(-456, 0.25f).SetEase(Ease.InCirc);
            openControlboardButton.gameObject.SetActive(false);
            controlboardOpen = true;
        }
        else
        {
           CloseControlboard();
        }

        // The tutorial is told on both opening and closing.
        nextTutorialIteration?.Invoke(LevelTutorial.UserAction.OpenControlBoard);
    }

    void CloseControlboard()
    {
        if (controlboardOpen)
        {
            transform.Find("Panels").GetComponent<RectTransform>().DOAnchorPos3DX(1500, 0.25f).SetEase(Ease.InCirc);
            openControlboardButton.gameObject.SetActive(true);
            controlboardOpen = false;
        }
    }
    public Argument[] GetObjectArguments()
    {
        List<Argument> arguments = new List<Argument>();
        // Interactables are grouped by Name and only the first of each group is kept, so two
        // objects named the same yield one argument.
        foreach (Interactable interactable in FindObjectsOfType<Interactable>().GroupBy(x => x.Name).Select(x => x.First()))
        {
            // A highlighted object gets the current level and every other object gets 0, so with a
            // current level of 0 or more both pass the filter in PopulateArguments.
            arguments.Add(new Argument() { name = interactable.Name, argumentType = Argument.ArgumentType.Object, description = interactable.description, levelAccess = interactable.highlighted ? GameHandler._instance.currentLevel : 0 });
        }
        return arguments.ToArray();
    }

    public Argument[] GetIntegerArguments()
    {
        List<Argument> arguments = new List<Argument>();
        // With the default totalWorkers of 4 this yields the arguments "0", "1", "2" and "3".
        for (int i = 0; i < totalWorkers; i++)
        {
            arguments.Add(new Argument() { name = i.ToString(), argumentType = Argument.ArgumentType.Integer, description = "An integer" });
        }
        return arguments.ToArray();
    }

    public bool RemoveExistingActiveControl(GameObject controlPrefab)
    {
        // False means the block was dropped back over the program area and stays; true means the
        // drop landed elsewhere and counts as a removal, even for a block that is not a placed
        // one.
        if (mouseOverActiveControlsContent) return false;

        if (controlPrefab.GetComponent<ActiveControlDraggable>())
        {
            controlPrefab.GetComponent<ActiveControlDraggable>().Dispose();
            // The wrapper around the block is destroyed, not only the block, so the row leaves the
            // program area.
            Destroy(controlPrefab.transform.parent.gameObject);
            ExceptionHandler._instance.EnsureExceptionsState();
            // Destroy takes effect at the end of the frame, so line numbers are rebuilt one frame
            // later, when the removed block no longer counts.
            Utility.WaitFrames(1, () =>
            {
                InstantiateCodeLines();
            });
            removedControl?.Invoke();
        }
        return true;
    }

    void InitializeTriggers()
    {
        // These triggers keep mouseOverActiveControlsContent and mouseOverSidebar current;
        // RemoveExistingActiveControl and InstantiateActiveControl read the first flag to decide
        // what a drop does.
        EventTrigger activeControlsTrigger = GameObject.Find("ActiveControlsScrollPanel").AddComponent<EventTrigger>();
        EventTrigger sidebarTrigger = GameObject.Find("Sidebar").AddComponent<EventTrigger>();

        EventTrigger.Entry entry1 = new EventTrigger.Entry();
        entry1.eventID = EventTriggerType.PointerEnter;
        entry1.callback.AddListener((data) => { mouseOverActiveControlsContent = true; });

        EventTrigger.Entry entry2 = new EventTrigger.Entry();
        entry2.eventID = EventTriggerType.PointerExit;
        entry2.callback.AddListener((data) => { mouseOverActiveControlsContent = false; });

        EventTrigger.Entry entry3 = new EventTrigger.Entry();
        entry3.eventID = EventTriggerType.PointerEnter;
        entry3.callback.AddListener((data) => { mouseOverSidebar = true; });

        EventTrigger.Entry entry4 = new EventTrigger.Entry();
        entry4.eventID = EventTriggerType.PointerExit;
        entry4.callback.AddListener((data) => { mouseOverSidebar = false; });

        activeControlsTrigger.triggers.Add(entry1);
        activeControlsTrigger.triggers.Add(entry2);

        sidebarTrigger.triggers.Add(entry3);
        sidebarTrigger.triggers.Add(entry4);
    }

    void LoadJSONFiles()
    {
        // nameof gives "controls" and "arguments", so the data comes from resources with those
        // names.
        TextAsset controlsJson = Resources.Load<TextAsset>(nameof(controls));
       TextAsset argumentsJson = Resources.Load<TextAsset>(nameof(arguments));
        controlsWrapper = JsonUtility.FromJson<ControlsWrapper>(controlsJson.text);
        argumentsWrapper = JsonUtility.FromJson<ArgumentsWrapper>(argumentsJson.text);

        // Arguments are filled in first, then controls.
        PopulateArguments();
        PopulateControls();

    }

    public void PopulateControls()
    {
        RemoveSideBarControls();
        // OrderBy on the enum sorts by its declared order, so the sidebar lists Action blocks,
        // then Logic, then MPI; initControls receives the level-filtered array from the getter.
        Controls = controlsWrapper.controls.OrderBy(x => x.type).ToArray();
        initControls = Controls;
    }


    void PopulateArguments()
    {
        // Definitions from JSON, one argument per scene object and the worker integers are joined,
        // then filtered by level before the setter builds them.
        Arguments = argumentsWrapper.arguments.Concat(GetObjectArguments()).Concat(GetIntegerArguments()).Where(x => x.levelAccess <= GameHandler._instance.currentLevel).ToArray();
        initArguments = Arguments;
    }

    void InstantiateControls(Control[] controls)
    {
        foreach (var item in controlsParent.GetComponentsInChildren<InActiveControlDraggable>())
        {
            Destroy(item.gameObject);
        }

        for (int i = 0; i < controls.Length; i++)
        {
            InstantiateControl(controls[i], controlsParent, false);
        }
    }

    void InstantiateArguments(Argument[] arguments)
    {
        foreach (var item in argumentsContent.GetComponentsInChildren<InActiveArgumentDraggable>())
        {
            Destroy(item.gameObject);
        }
        foreach (Argument argument in arguments)
        {
            InstantiateArgument(argument, false);
        }
    }

    public GameObject InstantiateArgument(Argument argument, bool isActive, Transform parent = null, int index = -1, bool placeHolder=false)
    {
        if (parent == null)
        {
            // Operator, BoolOperator and PossibleLogic share one panel; a type with no case here
            // keeps parent null, and Instantiate then puts the object at the scene root.
            switch (argument.argumentType)
            {
                case Argument.ArgumentType.Operator:
                case Argument.ArgumentType.BoolOperator:
                case Argument.ArgumentType.PossibleLogic:
                    parent = operatorArgumentsContent;
                    break;
                case Argument.ArgumentType.Object:
                    parent = objectArgumentsContent;
                    break;
                case Argument.ArgumentType.Variable:
                    parent = variableArgumentsContent;
                    break;
                case Argument.ArgumentType.Integer:
                    parent = integerArgumentsContent;
                    break;
            }
        }

        GameObject go = Instantiate(Resources.Load("Controls/Argument"), parent) as GameObject;

        // A placeholder gets only its label and color: no draggable component and no Argument
        // reference.
        if (!placeHolder)
        {
            if (isActive)
                go.AddComponent<ActiveArgumentDraggable>();
            else
                go.AddComponent<InActiveArgumentDraggable>();

            go.GetComponent<ArgumentDraggable>().argument = argument;
            // An index of -1 leaves the new argument as the last child of its parent.
            if (index != -1)
            {
                go.transform.SetSiblingIndex(index);
            }
            
        }
           

        go.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = argument.name;
        go.transform.GetComponent<Image>().color = argument.GetColor();
        return go;
    }

    void RemoveSideBarControls()
    {
        foreach (var item in controlsParent.GetComponentsInChildren<InActiveControlDraggable>())
        {
            Destroy(item.gameObject);
        }
    }
    public GameObject InstantiateControl(Control c, Transform parent, bool isActive)
    {
        // Each block gets its own Control, so the arguments Play writes into it belong to that
        // block alone.
        Control control = new Control(c);

        GameObject go = Instantiate(Resources.Load("Controls/Control"), parent) as GameObject;

        if (isActive)
        {
            // A placed block sits inside its own wrapper as the first child; the wrapper's sibling
            // index is its place in the program, which Play and the bracket index logic read.
            GameObject wrapper = Instantiate(Resources.Load("Controls/Wrapper"), parent) as GameObject;

            go.transform.SetParent(wrapper.transform, true);
            go.transform.SetSiblingIndex(0);

            switch (control.type)
            {
                case Control.ControlType.Action:
                    go.AddComponent<ArgumentControlDraggable>();
                    break;
                case Control.ControlType.Logic:
                    // Any Logic block other than "If" gets ElseControlDraggable, and isElse is
                    // always true in that branch.
                    if (control.Name == "If")
                    {
                        go.AddComponent<ArgumentControlWithBracketDraggable>();
                    }
                    else
                    {
                        go.AddComponent<ElseControlDraggable>().isElse = control.Name != "If";
                    }
                    
                    break;

                case Control.ControlType.MPI:
                    // These four MPI calls take plain ActiveControlDraggable with no argument
                    // slots; every other MPI block takes arguments.
                    if (control.Name == "MPI_Init" || control.Name == "MPI_Finalize" || control.Name == "MPI_Comm_size" || control.Name == "MPI_Comm_rank")
                    {
                        go.AddComponent<ActiveControlDraggable>();
                    }
                    else
                    {
                        go.AddComponent<ArgumentControlDraggable>();
                    }
                    break;

                default:
                    go.AddComponent<ActiveControlDraggable>();
                    break;
            }

            // The new block's component is already added, so the rebuilt line numbers include it
            // at once.
            InstantiateCodeLines();
        }

        else
        {
            go.AddComponent<InActiveControlDraggable>();
        }
        go.GetComponent<Image>().color = Control.GetColor(control.type);
        go.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = control.ToString();

        // Every component added above is read back here as a ControlDraggable.
        go.GetComponent<ControlDraggable>().control = control;

        return go;
    }

   /// <summary>
   /// Creates the End block closing an If; it gets no Control, so Play and the bracket run index
   /// skip it.
   /// </summary>
   public GameObject InstantiateBracket(ArgumentControlWithBracketDraggable parent, Control parentControl)
    {
        GameObject go = Instantiate(Resources.Load("Controls/Control")) as GameObject;

        GameObject wrapper = Instantiate(Resources.Load("Controls/Wrapper"), activeControlsContent) as GameObject;

        go.transform.SetParent(wrapper.transform, false);
        go.transform.SetSiblingIndex(0);

        // The End wrapper goes directly after the If's wrapper: an If wrapper at sibling index 3
        // puts End at 4, pushing later rows down.
        wrapper.transform.SetSiblingIndex(parent.transform.parent.GetSiblingIndex() + 1);

        go.AddComponent<BracketControlDraggable>().parent = parent;
        go.GetComponent<Image>().color = Control.GetColor(parentControl.type);
        go.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "End";

        InstantiateCodeLines();

        return wrapper;
    }

    public GameObject InstantiateActiveControl(Control control, Transform parent, int index)
    {
        // Returns null when the drop is not over the program area, so callers must allow for no
        // block being created.
        if (!mouseOverActiveControlsContent) return null;

        GameObject go = InstantiateControl(control, parent, true);
        // The index is applied to the wrapper, not the block, since wrappers are the children of
        // the program area.
        go.transform.parent.SetSiblingIndex(index);
        return go;
    }

    void InstantiateCodeLines()
    {
        // Old line objects are only marked for destruction and vanish at the end of the frame.
        for (int i = 0; i < codeLineParent.childCount; i++)
        {
            Destroy(codeLineParent.GetChild(i).gameObject);
        }

        // One numbered line is made per ActiveControlDraggable component under the program area,
        // counting from 1.
        int cnt = activeControlsContent.GetComponentsInChildren<ActiveControlDraggable>().Length;

        for (int i = 0; i < cnt; i++)
        {
            GameObject go = Instantiate(Resources.Load("Controls/CodeLine"), codeLineParent) as GameObject;
            go.GetComponent<TextMeshProUGUI>().text = (i + 1).ToString();
        }

        // Four padding rows always follow the numbered lines.
        for (int i = 0; i < 4; i++)
        {
            GameObject go = Instantiate(Resources.Load("Controls/CodeLinePadding"), codeLineParent) as GameObject;
            go.transform.SetAsLastSibling();
        }

    }

    #endregion

    #region Gameplay Functions
    void PlayOrStop()
    {
        if (gameStarted)
        {
            Stop();
        }
        else
        {
            Play();
        }
    }

    void Play()
    {
        CloseControlboard();
        // Any recorded exception stops the run before the button changes or the console is
        // cleared.
        if (ExceptionHandler._instance.exceptions.Count > 0)
        {
            ExceptionHandler._instance.AddTextToConsole("Fix compiler errors before starting");
            return;
        }

        GameObject.Find("PlayButton").GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/StopButton");
        ExceptionHandler._instance.ClearConsole();
        List<Control> controls = new List<Control>();
        // Only placed blocks with a Control count, which leaves out sidebar blocks and End blocks;
        // sorting by the wrapper's sibling index gives program order from top to bottom.
        var cds = FindObjectsOfType<ControlDraggable>().Where(x => x.control != null && !x.GetComponent<InActiveControlDraggable>()).OrderBy(x => x.transform.parent.GetSiblingIndex());

        foreach (ControlDraggable cd in cds)
        {
            Control control = cd.control;
            if (cd is ArgumentControlDraggable acd)
            {
                // The arguments are written into the Control held by the block, so the passed list
                // and the blocks share those Control objects.
                control.arguments = acd.GetArguments();
            }

            controls.Add(control);
        }

        GameHandler._instance.timeStartedPlayLevel = Time.time;
        GameHandler._instance.CurrentControls = controls.ToArray();
        StartGame?.Invoke(controls);
        gameStarted = true;
        nextTutorialIteration?.Invoke(LevelTutorial.UserAction.Play);
    }

    void Stop()
    {
        GameObject.Find("PlayButton").GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/StartButton");

        // FindObjectsOfType returns only active objects, so disabled ones are not disposed.
        foreach (IDisposable d in FindObjectsOfType<MonoBehaviour>().OfType<IDisposable>())
        {
            d.Dispose();
        }

        gameStarted = false;
        nextTutorialIteration?.Invoke(LevelTutorial.UserAction.Stop);
        GameObject.Find("PauseButton").GetComponent<SelectButton>().ForceState(false);
    }

    void Pause(bool state)
    {
        // Pause and FastForward each set the time scale outright, so whichever toggle changed last
        // decides the speed.
        Time.timeScale = state ? 0 : 1;
    }

    void FastForward(bool state)
    {
        Time.timeScale = state ? 1.5f : 1f;
    }

    void RunTimeErrorOccured()
    {
        // The pause button is put into its on state when a run-time error is reported.
        GameObject.Find("PauseButton").GetComponent<SelectButton>().ForceState(true);
    }
    #endregion

}
