/*
 * A pressable button reached at 0.1 units. It plays Push and turns its emission green after 0.35
 * seconds, then consumes the object on the platform whose worker has the same rank. It then
 * reports completion and restores its original emission one second later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InteractableButton : Interactable
{
    private Color initialEmissionColor;

    private void Start()
    {
        stoppingDistance = .1f;
        initialEmissionColor = GetComponent<MeshRenderer>().material.GetColor("_EmissionColor");
    }

    protected override void FinalInteraction()
    {
        StartCoroutine(WaitSeconds());
    }

    private IEnumerator WaitSeconds()
    {
        worker.Animate("Push");
        yield return new WaitForSeconds(.35f);
        GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.green);
        worker.Animate("Idle");
        FindObjectsOfType<InteractablePlatform>().FirstOrDefault(x => x.worker.rank == worker.rank)?.ConsumeObject();
        onFinished?.Invoke();

        yield return new WaitForSeconds(1f);
        GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", initialEmissionColor);
    }
}
