/*
 * Fades a parameter's "ParameterOptions" group in while the pointer is over it and out when the
 * pointer leaves. Pointer enter and exit come from an EventTrigger added in Awake and set the
 * hover flag that Update reads each frame. No fading happens while this object is its parent's
 * active parameter prefab. CanUseTrashCan lets other code enable or disable the trash can button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ParameterBehaviour : MonoBehaviour
{
    public ArgumentControlDraggable parent;
    public Argument argument;

    private CanvasGroup options;

    private bool isHovering;

    private void Awake()
    {
        // The EventTrigger is added at runtime and then fetched, so the object needs no trigger
        // set up beforehand.
        gameObject.AddComponent<EventTrigger>();
        var trigger = gameObject.GetComponent<EventTrigger>();

        var pointerEnter = new EventTrigger.Entry {eventID = EventTriggerType.PointerEnter};
        pointerEnter.callback.AddListener(data => OnPointerEnter());

        var pointerExit = new EventTrigger.Entry {eventID = EventTriggerType.PointerExit};
        pointerExit.callback.AddListener(data => OnPointerExit());

        trigger.triggers.Add(pointerEnter);
        trigger.triggers.Add(pointerExit);

        options = transform.Find("ParameterOptions").GetComponent<CanvasGroup>();
    }

    public void CanUseTrashCan(bool state)
    {
        options.transform.Find("TrashCanButton").GetComponent<Button>().interactable = state;
    }

    private void OnPointerEnter()
    {
        isHovering = true;
    }

    private void OnPointerExit()
    {
        isHovering = false;
    }

    private void Update()
    {
        // While this object is the active prefab, the alpha stays where it was.
        if (parent.activeParameterPrefab == gameObject)
            return;

        if (isHovering)
        {
            if (options.alpha < 1f)
            {
                // The rate is 6 per second, so a full fade from 0 to 1 takes about a sixth of a
                // second.
                options.alpha += Time.deltaTime * 6;
            }
        }
        else
        {
            if (options.alpha > 0f)
            {
                options.alpha -= Time.deltaTime * 6;
            }
        }
    }
}
