/*
 * Shows a short muzzle or shot effect at one of the tower's shooting pivots for each attack. One
 * hidden view is instantiated per pivot on refresh. Each OnAttackStart moves round-robin to the
 * next view, shows it for one attack period, then hides it. Refresh also passes the pivots and the
 * current index to the tower's Spawn component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TowerShotView : MonoBehaviour
{
    [SerializeField, Header("runtime")]
    private Transform[] _pivots;
    [SerializeField] private Transform[] _views;
    private int _viewIndex;
    private WaitForSeconds _waitHide;
    private float _attackPeriod = 1f;

    /// <summary>
    /// Wraps the index: with 3 views, setting 3 gives 0 and setting -1 gives 2. With no views it
    /// stays 0, and a null array leaves it unchanged.
    /// </summary>
    private int ViewIndex
    {
        get
        {
            return _viewIndex;
        }
        set
        {
            if (_views == null)
                return;

            int l = _views.Length;
            _viewIndex = value;
            if (_viewIndex >= l)
            {
                _viewIndex = 0;
            }
            else if (_viewIndex < 0)
            {
                _viewIndex = l - 1;
            }
        }
    }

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
        // Resetting to 0 means the first shot after enabling uses index 1 when there are several
        // views.
        ViewIndex = 0;        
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
        if (_views == null || _views.Length < 1)
        {
            Refresh(0);
        }
    }
    private void OnAttackStart()
    {
        StartCoroutine(DisplayAndHideShot());
    }
    /// <summary>
    /// When _waitHide is null because the period was near zero, the yield waits only a frame before
    /// hiding.
    /// </summary>
    IEnumerator DisplayAndHideShot()
    {
        if (_views != null && _views.Length > 0)
        {
            ViewIndex++;
            var tView = _views[ViewIndex];
            if (tView != null)
            {
                tView.gameObject.SetActive(true);
                yield return _waitHide;
                tView.gameObject.SetActive(false);
            }
        }
        yield break;
    }

    private void OnTowerLevelChange(int towerLevel)
    {
        Refresh(towerLevel);
    }

    public void Clear()
    {
        if (_views == null || _views.Length < 1)
            return;

        foreach (var view in _views)
        {
            if (view == null)
                continue;
            // Views are children created by DelayedRefresh, so they are destroyed rather than just
            // hidden.
            Destroy(view.gameObject);
        }
        _views = new Transform[0];
    }
    public void Refresh(int level = 0)
    {
        // Stopping coroutines also cancels shots still waiting to hide, but Clear destroys those
        // views on the rebuild.
        StopAllCoroutines();
        StartCoroutine(DelayedRefresh(level));
    }
    IEnumerator DelayedRefresh(int level = 0)
    {
        yield return null;

        Clear();

        var animator = GetComponentInChildren<TowerAnimator>();
        // ShootingPivotsAll never returns an empty array, so there is at least one pivot.
        if (animator != null)
            _pivots = animator.ShootingPivotsAll;
        else
            _pivots = new Transform[] { transform };

        var attack = GetComponent<TDCore.Attack>();
        if (attack != null)
            _attackPeriod = attack.AttackPeriod;
        else
            _attackPeriod = 1f;

        // Builds the wait object once per refresh and reuses it for every shot.
        _waitHide = null;
        if (_attackPeriod > Mathf.Epsilon)
            _waitHide = new WaitForSeconds(_attackPeriod);

        var spawn = GetComponent<TDCore.Spawn>();
        if (spawn != null)
            spawn.SetShotPoints(new List<Transform>(_pivots), ViewIndex);

        var viewPrefab = GetViewPrefab(level);
        // Without a prefab, _views stays empty from Clear and shots do nothing.
        if (viewPrefab == null)
            yield break;

        _views = new Transform[_pivots.Length];
        for (int i = 0; i < _pivots.Length; i++)
        {
            var viewRef = Instantiate(viewPrefab, _pivots[i]).transform;
            viewRef.ResetLocal();
            var particleDuration = viewRef.GetComponent<ParticlesDuration>();
            // Views start inactive and appear only while a shot is displayed.
            viewRef.gameObject.SetActive(false);
            if (particleDuration != null)
            {
                particleDuration.Duration = _attackPeriod;
            }
            _views[i] = viewRef;
        }
    }

    /// <summary>
    /// Returns the highest non-null prefab at or below level. For [A, null, C] at level 1, index 2
    /// is skipped, index 1 is null, and A is returned. If no slot matches, it returns null.
    /// </summary>
    private GameObject GetViewPrefab(int level = 0)
    {
        for (int i = _levelPrefabs.Length - 1; i >= 0; i--)
        {
            var prefab = _levelPrefabs[i];
            if (i > level || prefab == null)
                continue;
            return prefab;
        }
        return null;
    }
}
