/*
 * Keeps one persistent MonoBehaviour so static methods can start coroutines. WaitFrames and
 * WaitSeconds run a callback after a delay, and ExecuteCoroutine runs any enumerator. The Find
 * helpers search a transform and its descendants for the first object whose name and component
 * match. The coroutine methods need Awake to have run on an instance first.
 */
using System.Collections;
using TMPro;
using UnityEngine;

/*
 * This is a static helper class for useful functions 
 */
public class Utility : MonoBehaviour
{
    static Utility _instance;

    void Awake()
    {
        // Later copies destroy themselves, but DontDestroyOnLoad is still called on them.
        if (_instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
        }
        DontDestroyOnLoad(gameObject);
    }

    public static void ExecuteCoroutine(IEnumerator coroutine)
    {
        _instance.StartCoroutine(coroutine);
    }

    #region Useful method for execiting delayed code

    public static void WaitFrames(int frames, System.Action action)
    {
        _instance.StartCoroutine(WaitFramesIE(frames, action));
    }

    static IEnumerator WaitFramesIE(int frames, System.Action action)
    {
        // Each yield waits one frame. With frames set to 0, the action runs at once inside the
        // StartCoroutine call.
        for (int i = 0; i < frames; i++)
        {
            yield return 0;
        }
        // A null action is allowed and simply does nothing.
        action?.Invoke();
    }

    public static void WaitSeconds(float seconds, System.Action action)
    {
        _instance.StartCoroutine(WaitSecondsIE(seconds, action));
    }

    static IEnumerator WaitSecondsIE(float seconds, System.Action action)
    {
        // WaitForSeconds uses scaled time, so Time.timeScale stretches or pauses this delay.
        yield return new WaitForSeconds(seconds);
        action?.Invoke();
    }

    #endregion

    #region Helper function to find game objects

    public static TextMeshProUGUI FindText(Transform parent, string childName)
    {
        // GetComponentsInChildren includes the parent itself and skips inactive objects by
        // default. The first match in hierarchy order wins, and null means there was no match.
        foreach (var childText in parent.GetComponentsInChildren<TextMeshProUGUI>())
        {
            if (childText.name.Equals(childName))
            {
                return childText;
            }
        }

        return null;
    }

    public static Transform FindChild(Transform parent, string childName)
    {
        // This search can match the parent itself, because a parent's own Transform is included in
        // the results.
        foreach (var child in parent.GetComponentsInChildren<Transform>())
        {
            if (child.name.Equals(childName))
            {
                return child;
            }
        }

        return null;
    }

    public static ClickableUI FindClickable(Transform parent, string childName)
    {
        foreach (var child in parent.GetComponentsInChildren<ClickableUI>())
        {
            if (child.name.Equals(childName))
            {
                return child;
            }
        }

        return null;
    }

    public static TextMeshProUGUI FindText(GameObject parent, string childName)
    {
        return FindText(parent.transform, childName);
    }

    public static Transform FindChild(GameObject parent, string childName)
    {
        return FindChild(parent.transform, childName);
    }

    public static ClickableUI FindClickable(GameObject parent, string childName)
    {
        return FindClickable(parent.transform, childName);
    }

    #endregion

}
