using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractableTransformer : Interactable
{
    private Color orangeColor = new Color(255 / 255.0f, 165 / 255.0f, 0, 1);

    [SerializeField]
    private string color;
    private GameObject objectOnPlatform;

    void Start()
    {
        stoppingDistance = 0.75f;
        SetLightColor();
    }

    private void SetLightColor()
    {
        Color color = Color.black;
        if (this.color.Equals("Blue"))
        {
            color = Color.blue;
        }
        else if (this.color.Equals("Orange"))
        {
            color = orangeColor;
        }
        else if (this.color.Equals("Yellow"))
        {
            color = Color.yellow;
        }
        else if (this.color.Equals("Magenta"))
        {
            color = Color.magenta;
        }
        else if (this.color.Equals("White"))
        {
            color = Color.white;
        }
        else if (this.color.Equals("Green"))
        {
            color = Color.green;
        }
        transform.Find("Light").GetComponent<Light>().color = color;
    }

    protected override void FinalInteraction()
    {
        //If he has nothing to transform, throw error
        if (worker.PickedUpObject == null)
        {
            ExceptionHandler._instance.RuntimeError("Can't place on platform; does not have an item picked up.", worker);
            return;
        }
        //Get an error when there is already an object on the platform
        else if (objectOnPlatform != null)
        {
            ExceptionHandler._instance.RuntimeError("Can't place on platform; already an object on platform.", worker);
            return;
        }
        //The item must have the same color as the transformer
        else if(worker.PickedUpObject.color != color && !worker.PickedUpObject.ignoreColor)
        {
            ExceptionHandler._instance.RuntimeError("Can't place on platform; not the same color.", worker);
            return;
        }

        //Wait 'x' seconds before placing down the item
        StartCoroutine(WaitSeconds());
    }

    IEnumerator WaitSeconds()
    {
        worker.Animate("Pickup");
        yield return new WaitForSeconds(0.35f);
        worker.Animate("Idle");

        //Instantiate a copy of the picked up gameobject
        objectOnPlatform = Instantiate(worker.PickedUpObject.gameObject);
        objectOnPlatform.name = worker.PickedUpObject.gameObject.name;

        //Copy over all the fields of the old gameobject
        objectOnPlatform.GetComponent<InteractablePickup>().color = worker.PickedUpObject.color;
        objectOnPlatform.GetComponent<InteractablePickup>().scale = worker.PickedUpObject.scale;
        objectOnPlatform.GetComponent<InteractablePickup>().Name = worker.PickedUpObject.Name;
        objectOnPlatform.transform.SetParent(transform.Find("ObjectPos"), true);
        objectOnPlatform.transform.localPosition = Vector3.zero;

        worker.RemovePickedUpItem(false, null);

        //Start the changing color process
        objectOnPlatform.GetComponent<InteractablePickup>().StartChangeColor(() => StartCoroutine(OnFinishedTransform()), false);
    }

    IEnumerator OnFinishedTransform()
    {
        worker.Animate("Pickup");
        yield return new WaitForSeconds(0.35f);
        worker.PickupItem(objectOnPlatform.GetComponent<InteractablePickup>());
        worker.Animate("Idle");
        //The worker holds the object now, so the platform is free again
        objectOnPlatform = null;

        //When its finished, notify the worker
        onFinished?.Invoke();
    }
}
