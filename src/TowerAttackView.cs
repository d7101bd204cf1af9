/*
 * Shows a tower's attack effect for its current level. It listens to level changes to rebuild the
 * effect and to attack events to show it. With toggleMode, one instance under the pivot is shown
 * and hidden as attacks toggle. Without it, a new instance is spawned at each attack start.
 * perBurstMode picks whether start/finish events or the single toggle event drive this, and both
 * feed OnAttackToggle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TowerAttackView : MonoBehaviour
{
    [SerializeField] private Transform _pivot;

    [SerializeField] private bool perBurstMode;
    [SerializeField] private bool toggleMode = true;

    // visuals
    [SerializeField] private Transform _view;

    /// <summary>
    /// The subscriptions chosen here must mirror those in OnDisable; flipping perBurstMode while
    /// enabled would leave a listener attached.
    /// </summary>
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
            if (perBurstMode)
            {
                attack.OnAttackStart.AddListener(OnAttackStart);
                attack.OnAttackFinish.AddListener(OnAttackFinish);
            }
            else
            {
                attack.OnAttackToggle.AddListener(OnAttackToggle);
            }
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
            if (perBurstMode)
            {
                attack.OnAttackStart.RemoveListener(OnAttackStart);
                attack.OnAttackFinish.RemoveListener(OnAttackFinish);
            }
            else
            {
                attack.OnAttackToggle.RemoveListener(OnAttackToggle);
            }
        }
    }

    private void Start()
    {
        // Builds the level-0 effect only if no view was set up before Start.
        if (_view == null)
        {
            Refresh(0);
        }
    }
    private void OnAttackStart() => OnAttackToggle(true);
    private void OnAttackFinish() => OnAttackToggle(false);
    private void OnAttackToggle(bool isAttacking)
    {
        if (toggleMode)
            Toggle(isAttacking);
        else if (_currentViewPrefab != null && isAttacking)
        {
            // In non-toggle mode each attack start adds another instance under the pivot, and
            // _view only tracks the newest one.
            _view = Instantiate(_currentViewPrefab, _pivot).transform;
            _view.
                ResetLocal();
        }
    }

    public void Toggle(bool val)
    {
        if (_view == null)
            return;            

        _view.gameObject.SetActive(val);
    }

    private void OnTowerLevelChange(int towerLevel)
    {
        Refresh(towerLevel);
    }

    /// <summary>
    /// Destroys only the instance referenced by _view.
    /// </summary>
    public void Clear()
    {
        if (_view == null)
            return;
        Destroy(_view.gameObject);
    }
    /// <summary>
    /// Stopping coroutines first means a burst of level changes yields one rebuild, for the last
    /// level requested.
    /// </summary>
    public void Refresh(int level = 0)
    {
        StopAllCoroutines();
        StartCoroutine(DelayedRefresh(level));
    }
    IEnumerator DelayedRefresh(int level = 0)
    {
        // The rebuild is deferred one frame before it looks up TowerAnimator and Attack.
        yield return null;

        Clear();

        var animator = GetComponentInChildren<TowerAnimator>();
        // The animator's shooting pivot takes priority over a configured _pivot; this transform is
        // the last fallback.
        if (animator != null)
            _pivot = animator.ShootingPivot;
        else if (_pivot == null)
            _pivot = transform;

        var attack = GetComponent<TDCore.Attack>();
        // Scans downward for the highest index not above level with a non-null prefab. With three
        // prefabs and level 1, index 2 is skipped and index 1 is used, or index 0 if slot 1 is
        // empty. _currentViewPrefab is assigned before the check, so it ends as the entry where
        // the loop stopped.
        for (int i = _levelPrefabs.Length - 1; i >= 0; i--)
        {
            _currentViewPrefab = _levelPrefabs[i];
            if (i > level || _currentViewPrefab == null)
                continue;

            if (toggleMode)
            {
                _view = Instantiate(_currentViewPrefab, _pivot).transform;
                _view.ResetLocal();

                if (attack != null)
                {
                    var particleDuration = _view.GetComponent<ParticlesDuration>();
                    if (particleDuration != null)
                    {
                        // The particle effect is sized to one attack period so it lasts one attack
                        // cycle.
                        particleDuration.Duration = attack.AttackPeriod;
                    }
                }
            }
            break;
        }
        // The new view starts hidden until an attack turns it on.
        Toggle(false);
    }
}
