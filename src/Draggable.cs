/*
 * Shared hover and drag behaviour for UI tiles. Each tile records its starting scale and parent,
 * grows on hover unless a control drag is under way, and shows a tooltip built from description
 * and parameter. The tooltip opens after one second of hover, or at once if any tooltip closed
 * less than a second ago. It follows the mouse in Update and is destroyed on exit. Subclasses fill
 * in description and the drag handling, and starting a drag plays a sound.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class Draggable : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler
{
    protected RectTransform rectTransform;
    protected Vector2 offset;

    protected Transform initialParent;

    protected RectTransform selectedObjectPrefab;

    protected Vector3 initialScale;
    protected Vector3 onEnterScale;

    protected bool isDragging;
    private bool isHovering;
    private float timeStartHover;
    private int timeDescriptionLength = 1;
    /// <summary>
    /// Static, so every Draggable shares it; it records when the last tooltip closed.
    /// </summary>
    private static float timeEndHover;

    private GameObject descriptionPrefab;

    protected string description;
    protected string parameter = "";

    Tweener highlight;
    protected virtual void Start()
    {
        initialScale = transform.localScale;
        onEnterScale = transform.localScale * 1.1f;
        initialParent = transform.parent;

        rectTransform = GetComponent<RectTransform>();
    }

    protected void Highlighted()
    {
        // The punch loops forever (-1) until OnPointerEnter kills it.
        highlight = transform.DOPunchScale(initialScale * 0.25f, 1, 1, 0.1f).SetLoops(-1);
    }

    public virtual void OnPointerEnter(PointerEventData data)
    {
        highlight?.Kill();

        if (!Controlboard._instance.DraggingControl)
            ScaleUp(onEnterScale, 0.1f);

        isHovering = true;
        // The tooltip is due one second later, which Update checks. With a tooltip closed at t =
        // 10 and entry at t = 10.5, 10 + 1 > 10.5, so the check below opens it at once.
        timeStartHover = Time.time + timeDescriptionLength;

        //Show description immeadietly if another description was recently opened
        if ((timeEndHover + timeDescriptionLength) > Time.time)
            InstantiateDescriptionPrefab();
    }

    public virtual void OnPointerExit(PointerEventData data)
    {
        ScaleDown(initialScale, 0.1f);

        isHovering = false;

        if(descriptionPrefab != null)
        {
            Destroy(descriptionPrefab);
            descriptionPrefab = null;

            // Only a tooltip that was actually shown resets this timestamp, so a brief hover does
            // not open the quick-show window.
            timeEndHover = Time.time;
        }

    }

    protected void ScaleUp(Vector3 scale, float time)
    {
        transform.DOScale(scale, time);
    }

    protected void ScaleDown(Vector3 scale, float time)
    {
        transform.DOScale(scale, time);
    }


    public virtual void OnBeginDrag(PointerEventData data)
    {
        GameHandler._instance.PlaySound?.Invoke(FXAudioBehaviour.Sounds.DraggedControl);
    }
    public virtual void OnEndDrag(PointerEventData data) { }

    public virtual void OnSiblingIndexChanged()
    {
        // onEnterScale stays zero until Start runs, so an early call leaves the scale alone.
        // Otherwise the tile jumps to hover size and shrinks back.
        if (onEnterScale == Vector3.zero) return;

        transform.localScale = onEnterScale;

        ScaleDown(initialScale, 0.1f);
    }
    protected virtual void Update()
    {
        if (isHovering && descriptionPrefab == null && Time.time > timeStartHover)
        {
            InstantiateDescriptionPrefab();
        }

        if (descriptionPrefab != null)
        {
            // Child 0 of the tooltip is the panel that tracks the mouse.
            descriptionPrefab.transform.GetChild(0).GetComponent<RectTransform>().position = Input.mousePosition;
        }
    }

    protected virtual void InstantiateDescriptionPrefab()
    {
        // A null or empty description produces no tooltip at all.
        if (description == null)
            return;

        if (description.Equals(string.Empty))
        {
            return;
        }

        descriptionPrefab = Instantiate(Resources.Load("Controls/ControlDescription")) as GameObject;
        descriptionPrefab.transform.GetChild(0).Find("Description").GetComponent<TextMeshProUGUI>().text = description;

        // An empty parameter hides the Parameter label instead of printing it.
        if (parameter != string.Empty)
            descriptionPrefab.transform.GetChild(0).Find("Parameter").GetComponent<TextMeshProUGUI>().text = "Parameter: " + parameter;
        else
            descriptionPrefab.transform.GetChild(0).Find("Parameter").gameObject.SetActive(false);


    }

    public virtual void OnDrag(PointerEventData eventData)
    {

    }
}
