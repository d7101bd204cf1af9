/*
 * Spawns a hit effect on a target when the tower starts an attack. It rebuilds its prefab choice
 * on level changes, after a one-frame delay. The Sight reference is fetched only during that
 * rebuild, so hits stay off until a refresh has run. Start triggers one refresh when no prefab is
 * chosen yet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TowerHitView : MonoBehaviour
{
    // sight
    private TDCore.Sight _sight;

    private void OnEnable()
    {
        var towerTarget = GetComponent<TDCore.UpgradableTower>();
        if (towerTarget != null)
        {
            towerTarget.OnLevelChanged.AddListener(OnTowerLevelChange);
        }

        var attack = GetComponent<TDCore.Attack>();
        if (attack != null)
        {
            attack.OnAttackStart.AddListener(OnAttackStart);
        }
    }
    private void OnDisable()
    {
        var towerTarget = GetComponent<TDCore.UpgradableTower>();
        if (towerTarget != null)
        {
            towerTarget.OnLevelChanged.RemoveListener(OnTowerLevelChange);
        }

        var attack = GetComponent<TDCore.Attack>();
        if (attack != null)
        {
            attack.OnAttackStart.RemoveListener(OnAttackStart);
        }
    }

    private void Start()
    {
        if (_currentHitPrefab == null)
        {
            OnTowerLevelChange(0);
        }
    }
    private void OnAttackStart()
    {
        // Needs a prefab, a Sight and at least one target, and uses only the first entry of
        // InSight.
        if (_currentHitPrefab == null || _sight == null || _sight.InSight.Count < 1)
            return;
        var tSelect = _sight.InSight[0];
        if (tSelect == null)
            return;

        // Each hit gets a random rotation at the target's position.
        var hitView = Instantiate(_currentHitPrefab, tSelect.position, UnityEngine.Random.rotation).transform;
    }


    private void OnTowerLevelChange(int towerLevel)
    {
        Refresh(towerLevel);
    }

    public void Refresh(int level = 0)
    {
        StopAllCoroutines();
        StartCoroutine(DelayedRefresh(level));
    }

    IEnumerator DelayedRefresh(int level = 0)
    {
        yield return null;

        // The prefab is cleared first, so a level whose slots at or below it are all null leaves
        // no hit effect.
        _currentHitPrefab = null;
        // get ref
        _sight = GetComponent<TDCore.Sight>();

        // Picks the highest non-null prefab whose index is not above level, like the other tower
        // views.
        for (int i = _levelPrefabs.Length - 1; i >= 0; i--)
        {
            var prefab = _levelPrefabs[i];
            if (i > level || prefab == null)
                continue;

            _currentHitPrefab = prefab;
            break;
        }
    }
}
