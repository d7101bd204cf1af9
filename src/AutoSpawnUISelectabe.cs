/*
 * Turns the assigned selectable prefab into a child instance at wake-up, hands it the collider,
 * and keeps its enabled state matched to this component's.
 */
using UnityEngine;

public class AutoSpawnUISelectabe : MonoBehaviour
{
    public TDCore.UISelectable selectableUI;
    public Collider body;

    private void Awake()
    {
        if (selectableUI == null)
            return;

        // The field is overwritten with the instance, so later enable and disable calls act on the
        // spawned copy, not the prefab.
        selectableUI = Instantiate(selectableUI, transform, false);
        if (selectableUI)
        {
            selectableUI.body = body;
        }
    }

    private void OnEnable()
    {
        if (selectableUI)
        {
            selectableUI.enabled = true;
        }
    }

    private void OnDisable()
    {
        if (selectableUI)
        {
            selectableUI.enabled = false;
        }
    }
}
