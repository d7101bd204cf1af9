/*
 * Links a tower's model to its Animator and gives it aim and shooting transforms. Each transform
 * getter falls back to the tower's own transform when a reference is missing. Start fills missing
 * references and copies the parent Attack's period into the animator speed. It then forwards
 * attack toggles to the "Attack" bool until OnDestroy unsubscribes. A context-menu helper flips
 * shadow casting on all child mesh renderers.
 */
using UnityEngine;

public class TowerAnimator : MonoBehaviour
{
    /// <summary>
    /// Hashes are computed once and shared by all instances, so the animator is not queried by
    /// string each time.
    /// </summary>
    private static int _hashAttack = Animator.StringToHash("Attack");
    private static int _hashAttackSpeed = Animator.StringToHash("Attack Speed");

    [SerializeField] private Animator _animator;
    [SerializeField] private Transform[] _shootingPivots;    
    [SerializeField] private Transform _aimY;
    [SerializeField] private Transform _aimX;

    public Transform AimX
    {
        get
        {
            if (_aimX == null)
                _aimX = transform;

            return _aimX;
        }
    }
    public Transform AimY
    {
        get
        {
            if (_aimY == null)
                _aimY = transform;

            return _aimY;
        }
    }

    public Transform ShootingPivot
    {
        get
        {
            // Unlike ShootingPivotsAll, this fallback does not change the stored array.
            if (_shootingPivots == null || _shootingPivots.Length < 1)
                return transform;

            return _shootingPivots[0];
        }
    }
    public Transform ShootingPivotRandom
    {
        get
        {
            if (_shootingPivots == null || _shootingPivots.Length < 1)
                return transform;

            // The int overload of Random.Range excludes the maximum, so every index from 0 to
            // Length-1 can be picked.
            return _shootingPivots[Random.Range(0, _shootingPivots.Length)];
        }
    }
    public Transform[] ShootingPivotsAll
    {
        get
        {
            // The fallback is stored, so later callers get the same one-element array holding this
            // transform.
            if (_shootingPivots == null || _shootingPivots.Length < 1)
                _shootingPivots = new Transform[] { transform };

            return _shootingPivots;
        }
    }

    public bool Attack
    {
        get
        {
            if (_animator == null)
                return false;

            return _animator.GetBool(_hashAttack);
        }

        set
        {
            if (_animator == null)
                return;

            _animator.SetBool(_hashAttack, value);
        }
    }
    public float AttackSpeed
    {
        get
        {
            if (_animator == null)
                return 0;

            return _animator.GetFloat(_hashAttackSpeed);
        }

        set
        {
            if (_animator == null)
                return;

            // Speed is clamped to 0–100, which also caps the reciprocal set through AttackPeriod.
            _animator.SetFloat(_hashAttackSpeed, Mathf.Clamp(value, 0, 100));
        }
    }
    public float AttackRate
    {
        get { return AttackSpeed; }
        set { AttackSpeed = value; }
    }
    /// <summary>
    /// Period and speed are reciprocals: a period of 0.5 gives a speed of 2. A speed of 0 reads
    /// back as an infinite period. Setting a period of 0 gives infinity, which the clamp lowers to
    /// 100.
    /// </summary>
    public float AttackPeriod
    {
        get { return 1f / AttackSpeed; }
        set { AttackSpeed = 1f / value; }
    }

    /// <summary>
    /// Runs when the component is reset in the editor and again from Start. It fills only the
    /// references that are still empty, using FindInChildrens with the names shown.
    /// </summary>
    private void Reset()
    {
        if (_animator == null)
        {
            _animator = GetComponentInChildren<Animator>();
        }

        if (_shootingPivots == null || _shootingPivots.Length < 1)
        {
            _shootingPivots = new Transform[1];
            _shootingPivots[0] = transform.FindInChildrens("Shooting Pivot");
        }

        if (_aimY == null)
        {
            _aimY = transform.FindInChildrens("aimY");
        }

        if (_aimX == null)
        {
            _aimX = transform.FindInChildrens("aimX");
        }
    }

    private void Start()
    {
        Reset();
        // The Attack is looked up in parents, so the animator can sit on a child model under the
        // tower.
        var attack = GetComponentInParent<TDCore.Attack>();
        if (attack != null)
        {
            attack.OnAttackToggle.AddListener(OnAttackToggle);
            AttackPeriod = attack.AttackPeriod;
        }
    }
    private void OnDestroy()
    {
        var attack = GetComponentInParent<TDCore.Attack>();
        if (attack != null)
        {
            attack.OnAttackToggle.RemoveListener(OnAttackToggle);
        }
    }

    private void OnAttackToggle(bool isAttacking) => Attack = isAttacking;

    private void OnValidate()
    {
        if (!Application.isPlaying)
            return;
    }

    /// <summary>
    /// Reads the first renderer's mode and flips it, so every renderer ends up in one state even if
    /// they differed. Receiving shadows follows the same on/off choice, and probes and motion
    /// vectors are switched off.
    /// </summary>
    [ContextMenu("toggle shadows")]
    private void ToggleShadows()
    {
        var renderers = GetComponentsInChildren<MeshRenderer>();
        if (renderers.Length < 1)
        {
            Debug.Log("no mesh renderers found");
            return;
        }

        var mode = renderers[0].shadowCastingMode;
        if (mode == UnityEngine.Rendering.ShadowCastingMode.Off)
        {
            mode = UnityEngine.Rendering.ShadowCastingMode.On;
        }
        else
        {
            mode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        foreach (var renderer in renderers)
        {
            if (renderer == null)
                continue;
            renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
            renderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
            renderer.receiveShadows = mode != UnityEngine.Rendering.ShadowCastingMode.Off;
            renderer.shadowCastingMode = mode;
        }
    }
}
