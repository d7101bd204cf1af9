/*
 * Keeps one model instance named "View" under the pivot, matching the tower's level. Clear finds
 * it by that name and destroys it, and Refresh rebuilds it at once on each level change. Start
 * builds level 0 only if the pivot has no children yet.
 */
using UnityEngine;

public partial class TowerView : MonoBehaviour
{
    [SerializeField] private Transform _pivot;
    public Transform Pivot { get { return _pivot ? _pivot : transform; } }

    private void Start()
    {
        if (Pivot.childCount < 1)
        {
            Refresh(0);
        }
    }

    private void OnEnable()
    {
        var towerTarget = GetComponent<TDCore.UpgradableTower>();
        if (towerTarget != null)
        {
            towerTarget.OnLevelChanged.AddListener(OnTowerLevelChange);
        }
    }
    private void OnDisable()
    {
        var towerTarget = GetComponent<TDCore.UpgradableTower>();
        if (towerTarget != null)
        {
            towerTarget.OnLevelChanged.RemoveListener(OnTowerLevelChange);
        }
    }

    private void OnTowerLevelChange(int towerLevel)
    {
        Refresh(towerLevel);
    }

    public void Clear()
    {
        Transform oldView = Pivot.Find("View");
        if (oldView)
            Destroy(oldView.gameObject);
    }

    public void Refresh(int level = 0)
    {
        Clear();
        // Starts at level, capped to the last index, and steps down to the first non-null prefab.
        // Level 5 with three prefabs starts at index 2.
        for (int i = Mathf.Min(level, _levelPrefabs.Length - 1); i >= 0; i--)
        {
            var prefab = _levelPrefabs[i];
            if (prefab == null)
                continue;
            var view = Instantiate(prefab, Pivot);
            // The fixed name is what lets Clear find this instance on the next refresh.
            view.name = "View";
            view.transform.ResetLocal();
            break;
        }
    }
}
