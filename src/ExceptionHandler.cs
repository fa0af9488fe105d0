/*
 * Keeps the list of compiler-style errors that appear as markers among the controls, and mirrors
 * that list into the console. Creating or removing an error rebuilds every console line from the
 * list. Runtime error lines go only to the console, so they vanish on the next rebuild. Other code
 * reaches the handler through the static _instance, which is set when the object is enabled, and
 * the console content is found by name in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExceptionHandler : MonoBehaviour
{
    public static ExceptionHandler _instance;

    public List<ExceptionObject> exceptions = new List<ExceptionObject>();

    Transform consoleContent;
    public Action runTimeErrorOccured;

    private void OnEnable()
    {
        _instance = this;
    }

    private void Awake()
    {
        consoleContent = GameObject.Find("ConsoleContent").transform;
    }

    public ExceptionObject CreateException(string description, Transform transform, ExceptionObject.ExceptionType type)
    {
        GameObject exceptionPrefab = Instantiate(Resources.Load("Controls/Exception"), transform) as GameObject;

        ExceptionObject newException = new ExceptionObject(description, exceptionPrefab, type);
        exceptions.Add(newException);

        UpdateConsole();

        // This puts the marker second to last among the parent's children; with 5 children after
        // instantiation it lands at index 3.
        exceptionPrefab.transform.SetSiblingIndex(transform.childCount - 2);

        return newException;
    }

    void UpdateConsole()
    {
        ClearConsole();

        foreach (var exception in exceptions)
        {
            AddTextToConsole($"{exception.type}: {exception.description}");
        }
    }

    /// <summary>
    /// Taking the reference lets it null the caller's field too, so the caller's later null checks
    /// see the error as gone.
    /// </summary>
    public void RemoveException(ref ExceptionObject exception)
    {
        Destroy(exception.exceptionPrefab);
        exceptions.Remove(exception);
        exception = null;

        UpdateConsole();
    }

    public void EnsureExceptionsState()
    {
        StartCoroutine(WaitOneFrame());
    }

    IEnumerator WaitOneFrame()
    {
        yield return 0;

        // Destroy takes effect at the end of the frame, so after waiting one, destroyed markers
        // compare equal to null and their entries are dropped.
        exceptions = exceptions.Where(x => x.exceptionPrefab != null).ToList();

        UpdateConsole();
    }

    public void AddTextToConsole(string text)
    {
        GameObject newConsoleText = Instantiate(Resources.Load("Console/ConsoleText"), consoleContent) as GameObject;
        newConsoleText.GetComponent<TextMeshProUGUI>().text = text;

        StartCoroutine(SetToEnd());
    }

    public void RuntimeError(string text, Worker worker, ExceptionObject.ExceptionType type = ExceptionObject.ExceptionType.RuntimeError)
    {
        // Flags the worker and writes a console line tagged with its rank; the error is never
        // added to the list.
        worker.runTimeError = true;

        string processedText = type == ExceptionObject.ExceptionType.RuntimeError ? $"RuntimeError ({worker.rank}): {text}" : $"NullReference ({worker.rank}): {text}";

        AddTextToConsole(processedText);

        runTimeErrorOccured?.Invoke();

    }

    IEnumerator SetToEnd()
    {
        yield return 0;
        // Waits a frame before scrolling; normalizedPosition (0, 0) scrolls to the bottom so the
        // newest line shows.
        consoleContent.parent.parent.GetComponent<ScrollRect>().normalizedPosition = new Vector2(0, 0);
    }

    public void ClearConsole()
    {
        foreach (TextMeshProUGUI message in consoleContent.GetComponentsInChildren<TextMeshProUGUI>())
        {
            Destroy(message.gameObject);
        }
    }

}
