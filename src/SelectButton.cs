/*
 * A toggle button that tracks a selected state and tints its Image with the hover, press, selected
 * or initial color. Start adds an EventTrigger with pointer enter, exit, down and up entries;
 * pointer up flips the state and reports it through onClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class SelectButton : MonoBehaviour
{
    EventTrigger eventTrigger;
    public Action<bool> onClick = null;

    bool state = false;

    public Color hoverColor;
    public Color clickColor;
    public Color selectedColor;
    Color initialColor;

    Image image;

    void Start()
    {
        image = GetComponent<Image>();
        // The color captured at Start is what the button returns to when it is not selected.
        initialColor = image.color;

        eventTrigger = gameObject.AddComponent<EventTrigger>();

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerEnter;
        entry.callback.AddListener((data) => { OnPointerEnter(); });
        eventTrigger.triggers.Add(entry);

        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerExit;
        entry.callback.AddListener((data) => { OnPointerExit(); });
        eventTrigger.triggers.Add(entry);

        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((data) => { OnPointerDown(); });
        eventTrigger.triggers.Add(entry);

        entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerUp;
        // The toggle is bound to PointerUp, not PointerClick, so it flips on release.
        entry.callback.AddListener((data) => { OnPointerClick(); });
        eventTrigger.triggers.Add(entry);
    }


    void OnPointerEnter()
    {
        image.color = hoverColor;
    }


    void OnPointerExit()
    {
        // On leaving, the tint goes back to the color for the current state and discards the hover
        // color.
        if (!state)
            image.color = initialColor;
        else
            image.color = selectedColor;
    }

    void OnPointerClick()
    {
        state = !state;

        image.color = state ? selectedColor : initialColor;

        onClick?.Invoke(state);
    }
    /// <summary>
    /// Sets the state directly without flipping it, and still notifies onClick listeners.
    /// </summary>
    public void ForceState(bool state)
    {
        this.state = state;

        image.color = state ? selectedColor : initialColor;

        onClick?.Invoke(state);
    }

    void OnPointerDown()
    {
        image.color = clickColor;
    }
}
