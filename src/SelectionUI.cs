/*
 * Creates one button per item under the first child, labels each with the item's ToString, and
 * calls onSelect with that item when clicked. Pressing Escape calls the cancel callback and
 * destroys this UI. Selecting an item does not destroy it here.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectionUI : MonoBehaviour
{
    Action onCancel;

    public void StartUI<T>(List<T> selections, Action<T> onSelect, Action onCancel)
    {
        this.onCancel = onCancel;
        InstantiateSelections(selections, onSelect);
    }

    void InstantiateSelections<T>(List<T> selections, Action<T> onSelect)
    {
        foreach (T selection in selections)
        {
            InstantiateSelection(selection, onSelect);
        }
    }

    void InstantiateSelection<T>(T selection, Action<T> onSelect)
    {
        GameObject objectUI = Instantiate(Resources.Load("Controls/SelectionButton"), transform.GetChild(0)) as GameObject;
        // The lambda captures this call's selection parameter, so each button reports its own
        // item.
        objectUI.GetComponent<Button>().onClick.AddListener(() => onSelect(selection));
        objectUI.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = selection.ToString();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // StartUI must have run with a non-null cancel callback before Escape is pressed,
            // because onCancel is called without a check.
            onCancel();
            Destroy(gameObject);
        }
    }
}
