/*
 * Base for scene objects that a worker walks to and acts on. Interact stores the completion
 * callback and starts the worker's Move coroutine toward this object with the subclass's stopping
 * distance, calling FinalInteraction on arrival; subclasses invoke onFinished when done. While the
 * object is enabled, a name label is spawned, kept one unit above it and re-oriented every frame,
 * and disabling destroys the label's root.
 */
using System;
using TMPro;
using UnityEngine;

public abstract class Interactable : MonoBehaviour, IInteractable
{
    [SerializeField]
    public string Name;


    public Worker worker;
    protected Action onFinished;
    [SerializeField]
    public float stoppingDistance;

    public string description;
    public bool highlighted;
    TextMeshProUGUI nameText;

    protected virtual void Awake()
    {

    }

    public override string ToString()
    {
        return Name;
    }

    protected void SetAndSpawnNameText()
    {
        GameObject id = Instantiate(Resources.Load("Text/NameText")) as GameObject;
        nameText = id.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        nameText.text = Name;
        SetIdTextPosRot();
    }

    private void SetIdTextPosRot()
    {
        if (nameText == null)
        {
            return;
        }
        nameText.transform.position = transform.position + Vector3.up;
        nameText.transform.LookAt(Camera.main.transform.position);
        // This assignment replaces the LookAt result, pointing the label's forward axis from the
        // camera toward the label.
        nameText.transform.rotation = Quaternion.LookRotation(nameText.transform.position - Camera.main.transform.position);
    }


    private void Update()
    {
        SetIdTextPosRot();
    }

    protected abstract void FinalInteraction();

    public virtual void Interact(Action onFinished)
    {
        this.onFinished = onFinished;
        StartCoroutine(worker.Move(transform.position, FinalInteraction, stoppingDistance));
    }

    public virtual void Dispose()
    {
        Destroy(gameObject);
    }

    private void OnEnable()
    {
        if (nameText == null)
        {
            SetAndSpawnNameText();
        }
    }

    private void OnDisable()
    {
        if (nameText != null)
        {
            Destroy(nameText.transform.parent.gameObject);
        }
    }
}
