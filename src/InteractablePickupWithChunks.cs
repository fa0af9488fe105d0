/*
 * Sets up a pickup built from chunk children: on wake it colors each child's two parts and gives
 * every mesh renderer holder its own tinted copies of the invert and dissolve materials, which
 * StartChangeColor puts on the renderers before running the inherited color change coroutine.
 */
using System;
using UnityEngine;

public class InteractablePickupWithChunks : InteractablePickup
{
    [SerializeField]
    private string[] splittedCubeColor1;
    [SerializeField]
    private string[] splittedCubeColor2;

    /// <summary>
    /// Builds a new two-entry array on each read; index 0 holds the first split color pair and
    /// index 1 the second.
    /// </summary>
    public string[][] SplittedColors
    {
        get
        {
            return new string[][] { splittedCubeColor1, splittedCubeColor2 };
        }
    }

    protected override void Awake()
    {
        base.Awake();
        SetAndSpawnNameText();
        SetChildrenColor();

        // The first entries serve as templates and are read before both arrays are replaced with
        // one clone per renderer holder, each tinted with that renderer's color as it stands after
        // SetChildrenColor has run.
        Material invertedMat = invertMats[0];
        Material dissolveMat = dissolveMats[0];
        invertMats = new Material[meshRendererHolders.Count];
        dissolveMats = new Material[meshRendererHolders.Count];
        for (int i = 0; i < meshRendererHolders.Count; i++)
        {
            invertMats[i] = Instantiate(invertedMat);
            dissolveMats[i] = Instantiate(dissolveMat);
            Color color = meshRendererHolders[i].GetComponent<MeshRenderer>().material.color;
            invertMats[i].color = color;
            dissolveMats[i].color = color;
        }
    }

    private void SetChildrenColor()
    {
        //Sets the color on all children
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            //When color is not null or string.Empty, it is an original open datafield.
            if (color != null && color != string.Empty)
            {
                SetColorChild(child.GetChild(0).gameObject, color);
                SetColorChild(child.GetChild(1).gameObject, color);
            }
            else
            {
                // With no own color, children alternate by index parity, so child 3 takes the
                // second set: its parts 0 and 1 get entries 0 and 1 of splittedCubeColor2.
                SetColorChild(child.GetChild(0).gameObject, SplittedColors[i % 2][0]);
                SetColorChild(child.GetChild(1).gameObject, SplittedColors[i % 2][1]);
            }
        }
    }

    public override void StartChangeColor(Action onFinished, bool invert = true)
    {
        for (int i = 0; i < invertMats.Length; i++)
        {
            invertMats[i].SetColor("_InvertedColor", Color.white);
        }

        for (int i = 0; i < meshRendererHolders.Count; i++)
        {
            meshRendererHolders[i].GetComponent<MeshRenderer>().material = invertMats[i];
        }
        StartCoroutine(ChangeColor(onFinished, invert));
    }
}
