// The host's part (stand-in for Unity's player): runs the frame loop and takes the user's input as
// typed commands in place of the mouse and keyboard, sending pointer events as Unity's EventSystem
// does, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ProBuilder2.Common;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Player
{
    public const float FrameTime = 1 / 60f;
    const int FramesPerCommand = 5;
    static readonly string[] animations = { "Idle", "Walking", "Pickup", "Throw", "Push" };

    List<GameObject> hovered = new List<GameObject>();
    GameObject pressed;
    GameObject dragged;
    public bool Quit { get; private set; }

    // Starts the game at the main menu, as a fresh start of the player does: the game's static MPI
    // state is as a new process has it.
    public Player()
    {
        Engine.Reset();
        Resources.UnloadAll();
        MPIInterpreter.sendAndReceiveHandler.Clear();
        MPIInterpreter.sendRecvHandler.Clear();
        MPIInterpreter.broadcastHandler = null;
        MPIInterpreter.scatterHandler = null;
        MPIInterpreter.gatherHandler = null;
        MPIInterpreter.numberOfFinalizedWorkers = 0;
        if (SceneManager.sceneCountInBuildSettings == 0)
        {
            Scenes.Register();
            Prefabs.Register();
        }
        Application.quitting += () => Quit = true;
        SceneManager.LoadScene(0);
        Frames(FramesPerCommand);
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count && !Quit; i++) Engine.Frame(FrameTime);
    }

    public void Wait(float seconds) => Frames(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime)));

    // Runs one typed command and returns what it prints.
    public string Run(string line)
    {
        List<string> words = Regex.Matches(line, "(?:\"[^\"]*\"|[^\\s\"])+").Select(m => m.Value).ToList();
        if (words.Count == 0) return "";
        string command = words[0];
        string argument = words.Count > 1 ? words[1] : null;
        switch (command)
        {
            case "show":
                return Show(argument == null ? null : Target(argument));
            case "click":
                GameObject clicked = Target(argument);
                Act(() =>
                {
                    PointAt(clicked);
                    PointerDown();
                    PointerUp(true);
                });
                break;
            case "hover":
                GameObject hover = Target(argument);
                Act(() => PointAt(hover));
                break;
            case "drag":
                GameObject drag = Target(argument);
                Act(() =>
                {
                    PointAt(drag);
                    PointerDown();
                    dragged = Handler<IDragHandler>(hovered.FirstOrDefault());
                    Send<IBeginDragHandler>(dragged, h => h.OnBeginDrag(EventData()));
                });
                break;
            case "over":
                // The pointer stays on the target for the command's frames, even if it moves.
                GameObject over = Target(argument);
                for (int i = 0; i < FramesPerCommand && !Quit; i++)
                {
                    Engine.Frame(FrameTime, () =>
                    {
                        if (i == 0) PointAt(over);
                        if (over != null) Input.mousePosition = over.transform.position;
                        Send<IDragHandler>(dragged, h => h.OnDrag(EventData()));
                    });
                }
                return "";
            case "drop":
                Act(() =>
                {
                    PointerUp(false);
                    Send<IEndDragHandler>(dragged, h => h.OnEndDrag(EventData()));
                    dragged = null;
                });
                break;
            case "key":
                // With a TARGET after the seconds, the pointer moves onto it halfway through.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), argument);
                float seconds = words.Count > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : FrameTime;
                Input.SetKey(key, true);
                Wait(seconds / 2);
                if (words.Count > 3) PointAt(Target(words[3]));
                Wait(seconds / 2);
                Input.SetKey(key, false);
                Frames(FramesPerCommand);
                break;
            case "scroll":
                Input.SetScroll(float.Parse(argument, CultureInfo.InvariantCulture));
                Frames(1);
                break;
            case "set":
                GameObject control = Target(argument);
                Act(() => SetValue(control, words[2]));
                break;
            case "wait":
                Wait(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "quit":
                Quit = true;
                break;
            default:
                return "Unknown command: " + command;
        }
        return "";
    }

    // The user's input reaches the scripts during the next frame, as Unity's EventSystem sends it.
    void Act(Action input)
    {
        Engine.Frame(FrameTime, input);
        Frames(FramesPerCommand - 1);
    }

    #region Targets

    static IEnumerable<Transform> Active(Transform root)
    {
        return root == null
            ? UnityEngine.Object.FindObjectsOfType<Transform>()
            : root.GetComponentsInChildren<Transform>().Skip(1);
    }

    static bool Matches(Transform t, string part)
    {
        if (part.StartsWith("#")) return t.gameObject.GetInstanceID().ToString() == part.Substring(1);
        if (part.StartsWith("\"")) return t.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text && text.text == part.Trim('"');
        return t.name == part || t.name == part + "(Clone)";
    }

    // "#id", a name or a path as GameObject.Find takes it, or "text"; later parts search below.
    // Null when nothing on the screen matches.
    public static GameObject Find(string target)
    {
        Transform found = null;
        foreach (string part in Regex.Matches(target, "\"[^\"]*\"|[^/]+").Select(m => m.Value))
        {
            found = Active(found).FirstOrDefault(t => Matches(t, part));
            if (found == null) return null;
        }
        return found.gameObject;
    }

    public static GameObject Target(string target)
    {
        return Find(target) ?? throw new ArgumentException("Nothing on the screen matches " + target);
    }

    #endregion

    #region Pointer

    PointerEventData EventData() => new PointerEventData { position = Input.mousePosition };

    static GameObject Handler<T>(GameObject go) where T : class
    {
        for (Transform t = go?.transform; t != null; t = t.parent)
        {
            if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
        }
        return null;
    }

    static IEnumerable<T> Handlers<T>(GameObject go) where T : class
    {
        return go.GetComponents<Component>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).OfType<T>().ToList();
    }

    static void Send<T>(GameObject go, Action<T> call) where T : class
    {
        if (go == null) return;
        foreach (T handler in Handlers<T>(go)) call(handler);
    }

    void PointAt(GameObject target)
    {
        List<GameObject> now = new List<GameObject>();
        for (Transform t = target.transform; t != null; t = t.parent) now.Add(t.gameObject);
        Input.mousePosition = target.transform.position;
        foreach (GameObject go in hovered.Where(g => g != null && !now.Contains(g)).ToList()) Send<IPointerExitHandler>(go, h => h.OnPointerExit(EventData()));
        List<GameObject> entered = now.Where(g => !hovered.Contains(g)).ToList();
        hovered = now;
        foreach (GameObject go in entered) Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(EventData()));
        EventSystem system = EventSystem.current;
        if (system != null) system.hovered = target;
    }

    void PointerDown()
    {
        Input.SetKey(KeyCode.Mouse0, true);
        pressed = Handler<IPointerDownHandler>(hovered.FirstOrDefault());
        Send<IPointerDownHandler>(pressed, h => h.OnPointerDown(EventData()));
    }

    void PointerUp(bool click)
    {
        Input.SetKey(KeyCode.Mouse0, false);
        Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(EventData()));
        pressed = null;
        if (click) Send<IPointerClickHandler>(Handler<IPointerClickHandler>(hovered.FirstOrDefault()), h => h.OnPointerClick(EventData()));
    }

    static void SetValue(GameObject target, string value)
    {
        if (target.GetComponent<Slider>() is Slider slider)
        {
            slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        }
        else if (target.GetComponent<Toggle>() is Toggle toggle)
        {
            toggle.isOn = bool.Parse(value);
        }
        else if (target.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown)
        {
            int index = dropdown.options.FindIndex(o => o.text == value.Trim('"'));
            dropdown.value = index >= 0 ? index : int.Parse(value);
        }
    }

    #endregion

    #region Show

    public static string Show(GameObject target)
    {
        StringBuilder screen = new StringBuilder();
        IEnumerable<Transform> roots = target == null
            ? UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
            : new[] { target.transform };
        foreach (Transform root in roots) Describe(root, 0, screen);
        return screen.ToString();
    }

    static void Describe(Transform t, int depth, StringBuilder screen)
    {
        if (!t.gameObject.activeInHierarchy) return;
        screen.Append(new string(' ', depth * 2)).Append('#').Append(t.gameObject.GetInstanceID()).Append(' ').Append(t.name);
        foreach (Component c in t.GetComponents<Component>())
        {
            switch (c)
            {
                case TextMeshProUGUI text:
                    screen.Append(" text=\"").Append(text.text.Replace("\n", "\\n")).Append('"');
                    break;
                case Image image:
                    screen.Append(" image=").Append(Rgba(image.color));
                    if (image.sprite != null) screen.Append(" sprite=").Append(image.sprite.name);
                    break;
                case CanvasGroup group:
                    screen.Append(" alpha=").Append(group.alpha.ToString("F2", CultureInfo.InvariantCulture));
                    break;
                case Animator animator:
                    screen.Append(" animation=").Append(animations.FirstOrDefault(a => animator.GetCurrentAnimatorStateInfo(0).IsName(a)));
                    screen.Append(animator.GetBool("HoldingObject") ? " holding" : "");
                    break;
                case Light light:
                    screen.Append(" light=").Append(light.enabled ? "on" : "off").Append(" intensity=").Append(light.intensity.ToString("F2", CultureInfo.InvariantCulture)).Append(" color=").Append(Rgba(light.color));
                    break;
                case MeshRenderer renderer when renderer.sharedMaterial != null:
                    Material m = renderer.sharedMaterial;
                    screen.Append(" material=").Append(Rgba(m.color));
                    foreach (string property in new[] { "_DissolveAmount", "_InvertAmount" })
                    {
                        if (m.GetFloat(property) != 0) screen.Append(' ').Append(property).Append('=').Append(m.GetFloat(property).ToString("F2", CultureInfo.InvariantCulture));
                    }
                    break;
                case AudioSource audio:
                    screen.Append(" audio=").Append(audio.clip?.name).Append(audio.isPlaying ? " playing" : " stopped").Append(" volume=").Append(audio.volume.ToString("F2", CultureInfo.InvariantCulture));
                    break;
                case Slider slider:
                    screen.Append(" value=").Append(slider.value.ToString("F2", CultureInfo.InvariantCulture));
                    break;
                case Toggle toggle:
                    screen.Append(" on=").Append(toggle.isOn);
                    break;
                case TMP_Dropdown dropdown:
                    screen.Append(" value=").Append(dropdown.value).Append(" (").Append(dropdown.options.ElementAtOrDefault(dropdown.value)?.text).Append(')');
                    break;
                case Button button when !button.interactable:
                    screen.Append(" disabled");
                    break;
                case pb_Object plane:
                    int face = Array.FindIndex(plane.faces, f => plane.meshColors[f.distinctIndices[0]] == Color.blue);
                    screen.Append(" faces=").Append(plane.faces.Length).Append(" highlighted=").Append(face);
                    break;
                case Worker worker:
                    screen.Append(" rank=").Append(worker.rank).Append(" holds=").Append(worker.PickedUpObject == null ? "nothing" : worker.PickedUpObject.Name + " " + worker.PickedUpObject.color);
                    break;
            }
        }
        if (t.GetComponent<Camera>() || t.GetComponent<MeshRenderer>() || t.GetComponent<Interactable>() || t.GetComponent<Animator>())
        {
            screen.Append(" position=").Append(t.position).Append(" rotation=").Append(t.eulerAngles);
        }
        else if (t.localRotation.eulerAngles != Vector3.zero)
        {
            screen.Append(" rotation=").Append(t.localRotation.eulerAngles);
        }
        if (t.localScale != Vector3.one) screen.Append(" scale=").Append(t.localScale);
        screen.AppendLine();
        foreach (Transform child in t.children()) Describe(child, depth + 1, screen);
    }

    static string Rgba(Color c) => string.Format(CultureInfo.InvariantCulture, "({0:F2},{1:F2},{2:F2},{3:F2})", c.r, c.g, c.b, c.a);

    #endregion
}

static class TransformChildren
{
    public static IEnumerable<Transform> children(this Transform t)
    {
        for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i);
    }
}
