/*
 * A platform that inverts the colour of a carried pickup. On arrival it raises a runtime error and
 * stops if the worker carries nothing or the platform is occupied. Otherwise it clones the carried
 * object onto the ObjectPos child, removes it from the worker, turns on FX and starts the clone's
 * inverting colour change. When the change finishes, FX turns off, the worker picks the clone back
 * up, the platform clears and onFinished runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractableInverter : Interactable
{
    GameObject objectOnPlatform;

    private void Start()
    {
        stoppingDistance = .75f;
    }

    protected override void FinalInteraction()
    {
        if(worker.PickedUpObject == null)
        {
            ExceptionHandler._instance.RuntimeError("Can't place on platform; does not have an item picked up.", worker, ExceptionObject.ExceptionType.RuntimeError);
            return;
        }
        if(objectOnPlatform != null)
        {
            ExceptionHandler._instance.RuntimeError("Can't place on platform; already an object on platform.", worker, ExceptionObject.ExceptionType.RuntimeError);
            return;
        }


        StartCoroutine(WaitSeconds());
    }

    private IEnumerator WaitSeconds()
    {
        yield return worker.AnimatePickup();

        transform.Find("FX").gameObject.SetActive(true);

        objectOnPlatform = Instantiate(worker.PickedUpObject.gameObject);

        objectOnPlatform.transform.SetParent(transform.Find("ObjectPos"), true);
        objectOnPlatform.transform.localPosition = Vector3.zero;        
        worker.RemovePickedUpItem();

        objectOnPlatform.GetComponent<InteractablePickup>().StartChangeColor(
            () =>
            {
                StartCoroutine(OnFinishedInversion());
            }, true);
    }

    IEnumerator OnFinishedInversion()
    {
        transform.Find("FX").gameObject.SetActive(false);
        yield return worker.AnimatePickup();
        worker.PickupItem(objectOnPlatform.GetComponent<InteractablePickup>());
        objectOnPlatform = null;
        onFinished?.Invoke();
    }
}
