using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractablePlatform : Interactable
{
    [SerializeField]
    private string color;
    private GameObject objectOnPlatform;
    [SerializeField]
    private bool disabled;
    public bool Disabled
    {
        get { return disabled; }
        set { disabled = value; Disable(value); }
    }

    private void Start()
    {
        stoppingDistance = 0.75f;
        if(Disabled)
        {
            Disable(Disabled);
        }
    }

    private void Disable(bool state)
    {
        if(!state)
        {
            StartCoroutine(IncreaseLightIntensity());
        }
        transform.Find("Particle System").gameObject.SetActive(!state);
        transform.Find("Point light").gameObject.SetActive(!state);
    }

    private IEnumerator IncreaseLightIntensity()
    {
        Light light = transform.Find("Point light").GetComponent<Light>();
        light.intensity = 0;
        int startingIntensity = 0;
        float t = 0;
        while (light.intensity < 2)
        {
            t += 2 * Time.deltaTime;
            light.intensity = Mathf.Lerp(startingIntensity, 2, t);
            yield return 0;
        }
    }

    protected override void FinalInteraction()
    {
        //If he has nothing to place, throw error
        if (worker.PickedUpObject == null)
        {
            ExceptionHandler._instance.RuntimeError("Can't place on platform; does not have an item picked up.", worker);
            return;
        }
        else if(worker.PickedUpObject.color != color && !worker.PickedUpObject.ignoreColor)
        {
            ExceptionHandler._instance.RuntimeError("Can't place on platform; is not the same color.", worker);
            return;
        }
        //Get an error when there is already an object on the platform
        else if (objectOnPlatform != null)
        {
            ExceptionHandler._instance.RuntimeError("Can't place on platform; already an object on platform.", worker);
            return;
        }
        //When the platform is disabled, it cannot be used (gates of 1 and 2)
        else if(worker.PickedUpObject.Name != "Key" && Disabled)
        {
            ExceptionHandler._instance.RuntimeError("Can't place on platform; platform is disabled.", worker);
            return;
        }
        //It has a chunk of an object which is not possible to place on platform
        else if (worker.PickedUpObject.scale != 1)
        {
            ExceptionHandler._instance.RuntimeError("Can't place on platform; object is a chunk of an object.", worker);
            return;
        }

        //Wait 'x' seconds before placing down the item
        StartCoroutine(WaitSeconds());
    }

    IEnumerator WaitSeconds()
    {
        if(GameHandler._instance.currentLevel == 1)
        {
            GameHandler._instance.CheckIfWon();
        }
        yield return worker.AnimatePickup();
        //If the item picked up is a key
        if (worker.PickedUpObject.Name == "Key")
        {
            //Disable the gate
            Disabled = false;
            //Remove the item because its no longer needed
            worker.RemovePickedUpItem(false, onFinished);
            yield break;
        }

        //Set the gameobject to a field
        objectOnPlatform = worker.PickedUpObject.gameObject;
        //No longer an item is picked up
        worker.PickedUpObject = null;
        //Place it on the platform
        objectOnPlatform.transform.SetParent(transform.Find("ObjectPos"), true);
        objectOnPlatform.transform.localPosition = Vector3.zero;

        onFinished?.Invoke();
    }

    public void ConsumeObject()
    {
        if(objectOnPlatform != null)
        {
            InteractablePickup pickup = objectOnPlatform.GetComponent<InteractablePickup>();
            pickup.StartDissolve(true, () => StartCoroutine(ConsumeObjectFinished()));
        }
    }

    IEnumerator ConsumeObjectFinished()
    {
        yield return 0;
        GameHandler._instance.CheckIfWon();
        objectOnPlatform = null;
    }
}
