/*
 * A carriable coloured object that a worker can pick up, colour-invert or dissolve. In
 * single-colour mode, Awake records the mesh renderer holders and their materials, copies the
 * dissolve and invert materials, and tints them all from the color name, which also sets the
 * inverted colour. Objects with split colours and no color name instead tint two children on the
 * next frame. Inverting and dissolving swap renderers onto the special materials and animate a
 * shader float each frame, then either restore the recorded materials or destroy the object.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InteractablePickup : Interactable
{
    protected Color orangeColor = new Color(1, 0.54901963f, 0);

    /// <summary>
    /// A colour name that ChangeMaterials maps; unknown names fall back to green with magenta as
    /// the inverse.
    /// </summary>
    public string color;
    string invertedColor;
    
    Color invertedColorValue;

    /// <summary>
    /// The inversion rate is divided by this, so a scale of 0.5 doubles the speed.
    /// </summary>
    public float scale = 1;
    /// <summary>
    /// At scale 1, the inversion progress rises 0.1 per second, so it takes about 10 seconds to
    /// pass 1.
    /// </summary>
    private float invertSpeed = .1f;

    public string[] splittedColors = new string[0];

    public int partIndex = -1;

    /// <summary>
    /// initMaterials[i] holds the material array of meshRendererHolders[i], and restoring relies on
    /// that index pairing.
    /// </summary>
    Material[][] initMaterials;
    [SerializeField]
    protected Material[] dissolveMats;
    [SerializeField]
    protected Material[] invertMats;

    protected List<GameObject> meshRendererHolders = new List<GameObject>();

    [SerializeField]
    public bool ignoreColor = false;

    protected override void Awake()
    {
        base.Awake();
        stoppingDistance = .61f;
        // The split path skips HaveOneColor, so no holders or initial materials are recorded for
        // it.
        if (splittedColors.Length > 0 && (color == null || color == ""))
        {
            StartCoroutine(HaveSplittedColors());
        }
        else
        {
            HaveOneColor();
        }

        // Own copies, so recolouring them leaves the material assets that other pickups share.
        dissolveMats = dissolveMats.Select(m => Instantiate(m)).ToArray();
        invertMats = invertMats.Select(m => Instantiate(m)).ToArray();
        // "Splitted", empty and null names skip the tint.
        if (color != null && color != "Splitted" && color != "")
        {
            ChangeMaterials();
        }
    }

    IEnumerator HaveSplittedColors()
    {
        // Tinting waits one frame and needs at least two children and two colour names.
        yield return null;
        SetColorChild(transform.GetChild(0).gameObject, splittedColors[0]);
        SetColorChild(transform.GetChild(1).gameObject, splittedColors[1]);
    }

    private void HaveOneColor()
    {
        if (GetComponent<MeshRenderer>() != null)
        {
            meshRendererHolders.Add(gameObject);
        }

        foreach (MeshRenderer renderer in GetComponentsInChildren<MeshRenderer>())
        {
            meshRendererHolders.Add(renderer.gameObject);
        }

        initMaterials = new Material[meshRendererHolders.Count][];

        for (int i = 0; i < meshRendererHolders.Count; i++)
        {
            initMaterials[i] = meshRendererHolders[i].GetComponent<MeshRenderer>().materials;
        }
    }

    protected void SetColorChild(GameObject child, string color)
    {
        // Names not listed stay black, and "Red" is not handled here.
        Color col = Color.black;

        if (color.Equals("Blue"))
        {
            col = Color.blue;
        }
        else if (color.Equals("Orange"))
        {
            col = orangeColor;
        }
        else if (color.Equals("Yellow"))
        {
            col = Color.yellow;
        }
        else if (color.Equals("Magenta"))
        {
            col = Color.magenta;
        }
        else if (color.Equals("White"))
        {
            col = Color.white;
        }
        else if (color.Equals("Black"))
        {
            col = Color.black;
        }
        else if (color.Equals("Green"))
        {
            col = Color.green;
        }

        foreach (var m in child.GetComponent<MeshRenderer>().materials)
        {
            m.color = col;
        }
        print("Setting color child to " + color);
    }

    private void ChangeMaterials()
    {
        // Unknown names keep green with a magenta inverse, and the mapping is one-way: Yellow
        // inverts to Blue, but Blue inverts to Orange.
        Color col = Color.green;
        invertedColorValue = Color.magenta;
        invertedColor = "Magenta";
        if (color.Equals("Blue"))
        {
            col = Color.blue;
            invertedColorValue = orangeColor;
            invertedColor = "Orange";
        }
        else if (color.Equals("Orange"))
        {
            col = orangeColor;
            invertedColorValue = Color.blue;
            invertedColor = "Blue";
        }
        else if (color.Equals("Yellow"))
        {
            col = Color.yellow;
            invertedColorValue = Color.blue;
            invertedColor = "Blue";
        }

        else if (color.Equals("Magenta"))
        {
            col = Color.magenta;
            invertedColorValue = Color.green;
            invertedColor = "Green";
        }
        else if (color.Equals("White"))
        {
            col = Color.white;
            invertedColorValue = Color.black;
            invertedColor = "Black";
        }
        else if (color.Equals("Black"))
        {
            col = Color.black;
            invertedColorValue = Color.white;
            invertedColor = "White";

        }
        else if (color.Equals("Red"))
        {
            col = Color.red;
            invertedColorValue = Color.green;
            invertedColor = "Green";

        }

        foreach (var m in dissolveMats)
        {
            m.color = col;
        }

        // Only the invert materials receive the inverted colour, through _InvertedColor.
        foreach (var m in invertMats)
        {
            m.color = col;
            m.SetColor("_InvertedColor", invertedColorValue);
        }

        foreach (var m in initMaterials)
        {
            foreach (var ma in m)
            {
                ma.color = col;
            }
        }
    }

    protected override void FinalInteraction()
    {
        if (worker.PickedUpObject != null)
        {
            // An error blocks the pickup when the worker already carries an item.
            ExceptionHandler._instance.RuntimeError("Can't pick up object: already have an item picked up.", worker, ExceptionObject.ExceptionType.NullReferenceException);
            return;
        }
        StartCoroutine(WaitSeconds());
    }

    private IEnumerator WaitSeconds()
    {
        worker.Animate("Pickup");
        yield return new WaitForSeconds(.35f);
        worker.Animate("Idle");

        worker.PickupItem(this);

        // Notifies the tutorial that a pickup happened before reporting completion.
        Controlboard._instance.nextTutorialIteration?.Invoke(LevelTutorial.UserAction.Pickup);
        onFinished?.Invoke();
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public virtual void StartChangeColor(Action onFinished, bool invert = true)
    {
        if (!invert)
        {
            foreach (var mat in invertMats)
            {
                mat.SetColor("_InvertedColor", Color.white);
            }
        }

        // All holders are assigned the same invertMats array.
        foreach (GameObject g in meshRendererHolders)
        {
            g.GetComponent<MeshRenderer>().materials = invertMats;
        }
        StartCoroutine(ChangeColor(onFinished, invert));
    }

    protected IEnumerator ChangeColor(Action onFinished, bool invert)
    {
        // The hidden initial materials are tinted to the target colour first, so swapping them
        // back at the end shows the result.
        foreach (var m in initMaterials)
        {
            foreach (var mat in m)
            {
                mat.color = invert ? invertedColorValue : Color.white;
            }
        }

        float time = 0;
        while (time <= 1)
        {
            time += scale == 1 ? Time.deltaTime * invertSpeed : (Time.deltaTime / scale) * invertSpeed;

            foreach (GameObject g in meshRendererHolders)
            {
                foreach (var m in g.GetComponent<MeshRenderer>().materials)
                {
                    m.SetFloat("_InvertAmount", time);
                }
            }

            yield return 0;
        }

        // Swap back and zero _InvertAmount so the restored materials show no inversion.
        for (int i = 0; i < meshRendererHolders.Count; i++)
        {
            meshRendererHolders[i].GetComponent<MeshRenderer>().materials = initMaterials[i];
        }

        for (int i = 0; i < meshRendererHolders.Count; i++)
        {
            foreach (var m in initMaterials[i])
            {
                m.SetFloat("_InvertAmount", 0);
            }
        }

        // For example, Blue becomes Orange, and ChangeMaterials then retints everything and
        // computes Orange's inverse, Blue.
        color = invert ? invertedColor : "White";

        ChangeMaterials();

        onFinished?.Invoke();
    }

    public void StartDissolve(bool state, Action onFinished = null)
    {
        // Rises to y = 10 over 5 seconds whichever way the dissolve runs; the renderers lose
        // shadows, and nothing here turns them back on.
        transform.DOMoveY(10, 5).SetEase(Ease.InCirc);
        

        foreach (GameObject mr in meshRendererHolders)
        {
            MeshRenderer meshRenderer = mr.GetComponent<MeshRenderer>();
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;
            meshRenderer.materials = dissolveMats;
        }

        StartCoroutine(Dissolve(state, onFinished));
    }

    private IEnumerator Dissolve(bool state, Action onFinished)
    {
        // true dissolves out from 0 to 1 and then destroys the object; false runs from 1 to 0 and
        // restores the recorded materials.
        float time = state ? 0 : 1;

        if (state)
        {
            while (time <= 1)
            {
                // Adds half of deltaTime each frame, so the dissolve takes about 2 seconds.
                time += Time.deltaTime * 1 / 2;

                foreach (GameObject g in meshRendererHolders)
                {
                    foreach (var m in g.GetComponent<MeshRenderer>().materials)
                    {
                        m.SetFloat("_DissolveAmount", time);
                    }
                }

                yield return 0;
            }
            // Unity destroys the object after the current frame, so the coroutine still reaches
            // onFinished.
            Destroy(gameObject);
        }
        else
        {
            while (time >= 0)
            {
                time -= Time.deltaTime * 1 / 2;
                foreach (GameObject g in meshRendererHolders)
                {
                    foreach (var m in g.GetComponent<MeshRenderer>().materials)
                    {
                        m.SetFloat("_DissolveAmount", time);
                    }
                }

                yield return 0;
            }

            for (int i = 0; i < meshRendererHolders.Count; i++)
            {
                meshRendererHolders[i].GetComponent<MeshRenderer>().materials = initMaterials[i];
            }
        }

        onFinished?.Invoke();
    }
}
