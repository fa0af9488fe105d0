// The host's part (stand-in for the project's scene files): builds the main menu (build index 0)
// and the ten levels in their plainest form, with only the objects the scripts look up or bind.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Prefabs;

public static class Scenes
{
    public const int Levels = 10;
    static readonly int[] tutorialWindows = { 6, 1, 7, 2, 1, 2 };
    static readonly Type[] tutorials = { typeof(Level1Tutorial), typeof(Level2Tutorial), typeof(Level3Tutorial), typeof(Level4Tutorial), typeof(Level5Tutorial), typeof(Level6Tutorial) };

    public static void Register()
    {
        SceneManager.AddScene(MainMenu);
        for (int i = 1; i <= Levels; i++)
        {
            int level = i;
            SceneManager.AddScene(() => Level(level));
        }
    }

    static void MainMenu()
    {
        Add<GameHandler>(New("GameHandler", null));
        GameObject fader = Image("Fader", null, Color.black);
        Add<CanvasGroup>(fader);
        Add<FaderBehaviour>(fader);
        GameObject music = New("BackgroundMusic", null);
        Add<AudioSource>(music);
        AudioClip[] songs = new AudioClip[4];
        for (int i = 0; i < songs.Length; i++)
        {
            songs[i] = AudioClip.Create("Song" + i, 44100 * (3 + i), 1, 44100, false);
        }
        Set(Add<BackgroundAudioBehaviour>(music), "audioClips", songs);
        Add<FXAudioBehaviour>(New("FXAudio", null));
        Add<Utility>(New("Utility", null));
        Add<EventSystem>(New("EventSystem", null));
        GameObject camera = New("Main Camera", null, new Vector3(0, 5, -10));
        Add<Camera>(camera);

        GameObject menu = New("Menu", null);
        Add<MainMenu>(menu);
        Button<StandardButton>("StartButton", menu.transform, "Start");
        Button<StandardButton>("ExitButton", menu.transform, "Exit");
        Button<StandardButton>("DeleteButton", menu.transform, "Delete progress");
        Button<ClickableUI>("SettingsButton", menu.transform, "Settings");

        Add<CameraZoom>(New("ZoomPivot", null)).position = 2;
        Add<RotateCube>(Renderer("MenuCube", null, new Vector3(-3, 1, 0), itemMaterial));
        RotateObjects rotating = Add<RotateObjects>(Renderer("MenuObjects", null, new Vector3(3, 1, 0), itemMaterial));
        rotating.speedX = 10;
        rotating.speedY = 20;
        rotating.speedZ = 30;
        Add<DissolveSphere>(Renderer("Sphere", null, new Vector3(0, 1, 3), dissolveMaterial));
        GameObject flickering = New("FlickeringLight", null, new Vector3(0, 4, 0));
        Add<FlickeringLights>(flickering).flashingLight = Add<Light>(flickering);
        Add<HighlightNearestFace>(New("Highlighter", null));
    }

    static void Level(int level)
    {
        Add<EventSystem>(New("EventSystem", null));
        GameObject camera = New("Main Camera", null, new Vector3(9, 8, -10));
        camera.transform.LookAt(new Vector3(9, 0, 0));
        Add<Camera>(camera);
        Add<Camera_Behaviour>(camera);

        ControlBoard();
        GameObject console = New("Console", null, new Vector3(0, -400, 0));
        Add<ScrollRect>(console);
        Add<VerticalLayoutGroup>(New("ConsoleContent", New("Viewport", console.transform).transform));
        Add<ExceptionHandler>(New("ExceptionHandler", null));

        for (int rank = 0; rank < 4; rank++)
        {
            Worker(level, rank);
        }
        if (level <= tutorials.Length)
        {
            GameObject tutorial = New("Tutorial", null);
            for (int i = 0; i < tutorialWindows[level - 1]; i++)
            {
                GameObject window = Image("Window" + i, tutorial.transform);
                Text("Text", window.transform, $"Tutorial {level}, step {i + 1}");
                Button<StandardButton>("Close", window.transform, "Close");
                New("TutorialOptionsPos", window.transform);
                window.SetActive(false);
            }
            tutorial.AddComponent(tutorials[level - 1]);
        }
    }

    static void ControlBoard()
    {
        GameObject board = New("ControlBoard", null);
        Controlboard controlboard = Add<Controlboard>(board);
        controlboard.totalWorkers = 4;
        GameObject panels = New("Panels", board.transform, new Vector3(1500, 0, 0));

        GameObject sidebar = Image("Sidebar", panels.transform);
        sidebar.transform.localPosition = new Vector3(300, 0, 0);
        Transform controlsView = New("Viewport", New("ControlsScrollView", sidebar.transform).transform).transform;
        Add<VerticalLayoutGroup>(New("ControlsContent", controlsView, new Vector3(0, 2000, 0)));
        GameObject arguments = New("ArgumentsContent", sidebar.transform, new Vector3(100, 2000, 0));
        foreach (string content in new[] { "OperatorsContent", "VariablesContent", "ObjectsContent", "IntegersContent" })
        {
            Add<VerticalLayoutGroup>(New(content, arguments.transform));
        }

        GameObject scrollPanel = Image("ActiveControlsScrollPanel", panels.transform);
        Transform viewport = Image("Viewport", New("ActiveControlsScroll", scrollPanel.transform).transform).transform;
        Add<VerticalLayoutGroup>(New("ActiveControlsContent", viewport, new Vector3(0, 2000, 0)));
        Add<VerticalLayoutGroup>(New("CodeLines", scrollPanel.transform, new Vector3(-60, 2000, 0)));

        Button<Button>("PlayButton", panels.transform).GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/StartButton");
        foreach (string name in new[] { "PauseButton", "FastForwardButton" })
        {
            SelectButton button = Button<SelectButton>(name, panels.transform);
            button.hoverColor = Color.gray;
            button.clickColor = Color.gray;
            button.selectedColor = Color.green;
        }
        Button<StandardButton>("CloseControlboardButton", panels.transform, "Close");
        Button<StandardButton>("OpenControlboardButton", board.transform, "Open");
    }

    static void Worker(int level, int rank)
    {
        GameObject worker = New("Worker" + rank, null, new Vector3(rank * 6, 0, 0));
        Add<ProcessWorker>(worker).rank = rank;
        GameObject model = New("Model", worker.transform);
        Add<Animator>(model);
        New("PickupPos", model.transform, new Vector3(0, 1, 0.5f));

        if (level != 3 || rank == 0)
        {
            Pickup<InteractablePickup>(Renderer("Crate", worker.transform, new Vector3(0, 0.25f, 2), itemMaterial), "Crate", "Blue");
        }

        GameObject platform = New("Platform", worker.transform, new Vector3(2, 0, 2));
        New("Particle System", platform.transform);
        Add<Light>(New("Point light", platform.transform, Vector3.up)).intensity = 2;
        New("ObjectPos", platform.transform, new Vector3(0, 0.5f, 0));
        InteractablePlatform interactablePlatform = Add<InteractablePlatform>(platform);
        Set(interactablePlatform, "color", "Blue");
        Set(interactablePlatform, "disabled", level == 2);

        Material buttonMaterial = new Material(itemMaterial);
        buttonMaterial.SetColor("_EmissionColor", Color.red);
        Add<InteractableButton>(Renderer("Button", worker.transform, new Vector3(2, 0, -1), buttonMaterial));

        GameObject inverter = New("Inverter", worker.transform, new Vector3(-2, 0, 2));
        New("FX", inverter.transform).SetActive(false);
        New("ObjectPos", inverter.transform, new Vector3(0, 0.5f, 0));
        Add<InteractableInverter>(inverter);

        GameObject transformer = New("Transformer", worker.transform, new Vector3(-2, 0, -1));
        Add<Light>(New("Light", transformer.transform, Vector3.up));
        New("ObjectPos", transformer.transform, new Vector3(0, 0.5f, 0));
        Set(Add<InteractableTransformer>(transformer), "color", "Blue");

        foreach (Interactable interactable in worker.GetComponentsInChildren<Interactable>(true))
        {
            interactable.Name = interactable.name;
            interactable.description = "The " + interactable.name + ".";
        }

        if (level == 2)
        {
            Pickup<InteractablePickup>(Renderer("Key", worker.transform, new Vector3(0, 0.25f, -2), itemMaterial), "Key", "Yellow").ignoreColor = true;
        }
        if (level >= 7 && rank == 0)
        {
            GameObject cube = Cube();
            cube.transform.SetParent(worker.transform, false);
            cube.transform.localPosition = new Vector3(1, 0.25f, -2);
        }
    }
}
