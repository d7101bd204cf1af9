/*
 * Aims a tower at the first target its Sight reports, feeding the base Aim through targeted and
 * aimed. Sight toggles _activated, and Update hands over the target only while Attack allows
 * aiming. A level change, or a missing aimed part at start, triggers a one-frame-delayed search.
 * That search binds aimed and the Attack pivot to the TowerAnimator in the children.
 */
using System.Collections;
using TDCore;
using UnityEngine;

public class TowerAim : Aim
{
    private Sight _sight;
    private Attack _attack;

    private bool _activated;

// actions

    private void Reset()
    {
        // An unset aimAxis is initialised with InitAimY before any refresh reads it.
        if (aimAxis == Vector3.zero)
        {
            InitAimY();
        }

        if (_sight == null)
        {
            _sight = GetComponent<Sight>();
        }

        if (_attack == null)
        {
            _attack = GetComponent<Attack>();
        }
    }

    private void Awake()
    {
        Reset();
    }

    private IEnumerator Start()
    {
        yield return null;
        
        if (aimed == null)
        {
            OnTowerLevelChange(0);
        }
    }

    private void OnEnable()
    {
        var upgradableTower = GetComponent<UpgradableTower>();
        if (upgradableTower != null)
        {
            upgradableTower.OnLevelChanged.AddListener(OnTowerLevelChange);
        }

        if (_sight != null)
        {
            _sight.OnSee.AddListener(OnSightChanged);
        }
    }

    private void OnDisable()
    {
        var upgradableTower = GetComponent<UpgradableTower>();
        if (upgradableTower != null)
        {
            upgradableTower.OnLevelChanged.RemoveListener(OnTowerLevelChange);
        }

        if (_sight != null)
        {
            _sight.OnSee.RemoveListener(OnSightChanged);
        }
    }

    protected override void Update()
    {
        if (!_activated || _sight == null || _sight.InSight.Count < 1)
        {
            return;
        }

        if (_attack == null || !_attack.aimingAllowed)
        {
            return;
        }

        targeted = _sight.InSight[0];

        // Without a seen target or permitted aiming, the base update is skipped and targeted keeps
        // its last value.
        base.Update();
    }

    //  handle

    private void OnSightChanged(bool detected)
    {
        _activated = detected;
    }

    private void OnTowerLevelChange(int level)
    {
        Refresh(level);
    }

    public void Refresh(int level = 0)
    {
        StopAllCoroutines();
        StartCoroutine(DelayedRefresh(level));
    }

    private IEnumerator DelayedRefresh(int level = 0)
    {
        yield return null;
        
        var anim = GetComponentInChildren<TowerAnimator>();
        
        // Cleared first, so a tower without a TowerAnimator is left with no aimed part.
        aimed = null;
        
        if (anim == null)
        {
            yield break;
        }
        
        // An x component below Mathf.Epsilon, which includes zero and all negative values, picks
        // AimX; any larger x picks AimY.
        if (aimAxis.x < Mathf.Epsilon)
        {
            aimed = anim.AimX;
        }
        else
        {
            aimed = anim.AimY;
        }

        var attack = GetComponent<Attack>();
        if (attack != null)
        {
            attack.AnglePivot = anim.ShootingPivot;
        }
    }    
}
