/*
 * Drives a unit's periodic attack through an Executable. A coroutine checks that the unit is alive
 * and that the nearest seen unit is inside the attack arc. It then fires either a continuous
 * stream for one attack period or a burst of timed shots, followed by an optional reload wait. The
 * routine starts on the first sighting, or at Start when the action needs no target. After Sight
 * loses everything, it ends once the current cycle finishes. Timings come from the current grade
 * divided by the inspiration factor that Inspiration components set.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace TDCore
{
  [Serializable]
  [RequireComponent(typeof (Executable))]
  [AddComponentMenu("TDCore/Unit/Logic/Attack")]
  public class Attack : Logic, IUpgradableComponent, Inspiration.IInspirable, ISerializationCallbackReceiver
  {
    public readonly UnityEvent OnAttackStart = new UnityEvent();
    public readonly UnityEvent OnAttackFinish = new UnityEvent();
    public readonly UnityEventBool OnAttackToggle = new UnityEventBool();
    public readonly UnityEventBool OnInspirationChanged = new UnityEventBool();

    [SerializeField]
    private AttackUpgrade[] grades;
    [NonSerialized]
    public AttackUpgrade currentGrade;

    public Vector3 attackAngleAxis = new Vector3(1f, 0f, 1f);
    [Tooltip("set to 0 and then angle will be taken from Sight")]
    [Range(0f, 360f)]
    public float attackAngle;
    [SerializeField]
    private Transform _anglePivot = null;

    public bool reloadStopsAiming;

    [Tooltip("If not set - takes from self or from child.")]
    [SerializeField]
    private Executable action;

    public bool aimingAllowed
    {
      get
      {
        // Aiming is blocked only during reload, and only when reloadStopsAiming is set.
        return !reloadStopsAiming || !_isReloading;
      }
    }

    private Health health;

    private bool stopAttackCoroutineAfterFinish;
    private bool _isReloading;
    private float _inspirationFactor = 1f;

    public float InspirationFactor
    {
      get { return _inspirationFactor; }
      set
      {
        // Events fire only when crossing the neutral value 1. Going from 1 to 1.5 raises true, 1.5
        // to 1.2 raises nothing, and returning to 1 raises false.
        if (value != 1f && _inspirationFactor == 1f)
          OnInspirationChanged.Invoke(true);
        if (value == 1f && _inspirationFactor != 1f)
          OnInspirationChanged.Invoke(false);
        _inspirationFactor = value;
      }
    }

    /// <summary>
    /// A higher factor shortens timings: a period of 1.5 with factor 1.5 becomes 1.
    /// </summary>
    public float AttackPeriod { get { return currentGrade.attackPeriod / InspirationFactor; } }
    public float AttackPreDelay { get { return currentGrade.attackPreDelay / InspirationFactor; } }
    public float ReloadDelay { get { return currentGrade.reloadDelay / InspirationFactor; } }
    public int AttacksPerBurst { get { return currentGrade.attacksPerBurst; } }

    public void OnBeforeSerialize()
    {
      // Ensures at least one grade exists, so GetUpgrade always has an element to clamp to.
      if (grades == null || grades.Length == 0)
        grades = new AttackUpgrade[1];
    }

    public void OnAfterDeserialize(){}
    
    protected override void Awake()
    {
      base.Awake();
      if (action == null)
        action = GetComponent<Executable>() ?? GetComponentInChildren<Executable>();
      
      health = GetComponent<Health>();

      ApplyLevel(0);
    }

    private Coroutine attackRoutine;

    private void Start()
    {
      if (action.RequireTarget)
        action.GetSight().OnSee.AddListener(OnSee);
      else
        attackRoutine = StartCoroutine(AttackRoutine());

      // An attackAngle of zero means the arc is copied from Sight, once, at Start.
      if (attackAngle < Mathf.Epsilon)
        attackAngle = action.GetSight().Angle;
    }

    private void OnEnable()
    {
      // Units already in sight restart the routine on re-enable, since OnDisable stopped it.
      if (action != null && action.GetSight() != null && action.GetSight().InSight.Count > 0)
        OnSee(true);
    }

    private void OnDisable()
    {
      if (attackRoutine != null)
        StopCoroutine(attackRoutine);
      attackRoutine = null;
      stopAttackCoroutineAfterFinish = false;
    }

    private void OnSee(bool see)
    {
      if (see)
      {
        // Only one routine runs. A new sighting while it is active just cancels a pending stop.
        // Losing sight only asks the routine to stop after the current cycle.
        if (attackRoutine == null)
          attackRoutine = StartCoroutine(AttackRoutine());
        else
          stopAttackCoroutineAfterFinish = false;
      }
      else
        stopAttackCoroutineAfterFinish = true;
    }

    private System.Collections.IEnumerator AttackRoutine()
    {
      WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();

      // Burst and reload step counts are fixed when the routine starts. For example, pre-delay
      // 0.3, period 1 and a fixed step of 0.02 give 15 steps before the shot and 35 after.
      float attackPreDelay = Mathf.Min(AttackPreDelay, AttackPeriod);
      int fixedUpdateCountBefore = Mathf.RoundToInt(attackPreDelay / Time.fixedDeltaTime);
      // At least one step follows each shot, even when the pre-delay takes up the whole period.
      int fixedUpdateCountAfter = Mathf.Max(1, Mathf.RoundToInt((AttackPeriod - attackPreDelay) / Time.fixedDeltaTime));
      int fixedUpdateCountReload = Mathf.RoundToInt(ReloadDelay / Time.fixedDeltaTime);

      while (enabled)
      {
        RangeFloat unitsAngleRange = action.GetSight().InSightAngleBounds;
        // The unit closest to straight ahead decides. With an attack angle of 90, it must be
        // within 45 degrees on either side.
        float nearestUnitAngle = Mathf.Min(Mathf.Abs(unitsAngleRange.min), Mathf.Abs(unitsAngleRange.max));
        if (health == null || health.IsAlive)
        {
          if (nearestUnitAngle < attackAngle * 0.5f)
          {
            OnAttackToggle.Invoke(true);

            if (action.Continuous)
            {
              OnAttackStart.Invoke();
              float finishTime = Time.timeSinceLevelLoad + AttackPeriod;

              while (finishTime > Time.timeSinceLevelLoad)
              {
                action.Execute();
                yield return waitForFixedUpdate;
              }

              OnAttackFinish.Invoke();
            }
            else
            {
              for (int attackNumber = 0; attackNumber < AttacksPerBurst; ++attackNumber)
              {
                for (int i = 0; i < fixedUpdateCountBefore; ++i)
                  yield return waitForFixedUpdate;

                OnAttackStart.Invoke();

                action.Execute();

                _isReloading = true;

                for (int i = 0; i < fixedUpdateCountAfter; ++i)
                  yield return waitForFixedUpdate;

                OnAttackFinish.Invoke();
              }
            }
            // Without reloadStopsAiming, the aim is released as reload starts. Otherwise it is
            // held until reload ends.
            if (fixedUpdateCountReload > 0)
            {
              if (!reloadStopsAiming)
                OnAttackToggle.Invoke(false);
              for (int i = 0; i < fixedUpdateCountReload; ++i)
                yield return waitForFixedUpdate;
            }
            if (reloadStopsAiming)
              OnAttackToggle.Invoke(false);
          }
          else
            yield return waitForFixedUpdate;
        }
        else
          yield return waitForFixedUpdate;
        
        _isReloading = false;

        // A stop asked for by OnSee(false) takes effect only here, between cycles, so a burst
        // already under way always completes.
        if (stopAttackCoroutineAfterFinish)
        {
          stopAttackCoroutineAfterFinish = false;

          attackRoutine = null;

          OnAttackToggle.Invoke(false);

          yield break;
        }
      }
    }

    public float GetDamagePerSecond(int level = -1)
    {
      // Only Damage actions count; any other Executable gives 0.
      Damage damage = action as Damage;
      if (damage == null)
        return 0f;

      // Example: period 1, three shots per burst, reload 2 and damage 10 per shot give 30 damage
      // per 5-second cycle, which is 6 per second. Continuous damage is instead scaled by the time
      // spent attacking.
      float cycleDuration = AttackPeriod * AttacksPerBurst + ReloadDelay;
      float damagePerCycle = damage.Continuous ? damage.damage * AttackPeriod * AttacksPerBurst : damage.damage * AttacksPerBurst;
      // A non-negative level reads that grade's raw values, so inspiration is left out of the
      // figure.
      if(level >= 0)
      {
        AttackUpgrade gradeProperties = GetUpgrade(level);
        float damageNext = damage.GetUpgrade(level);
        cycleDuration = gradeProperties.attackPeriod * gradeProperties.attacksPerBurst + gradeProperties.reloadDelay;
        damagePerCycle = damage.Continuous ? damageNext * gradeProperties.attackPeriod * gradeProperties.attacksPerBurst : damageNext * gradeProperties.attacksPerBurst;
      }
      return damagePerCycle / cycleDuration;
    }

    [ContextMenu("attack on")]
    private void DebugAttackStart()
    {
      Debug.Log("debug attack ON");
      OnSee(true);
    }

    [ContextMenu("attack off")]
    private void DebugAttackStop()
    {
      Debug.Log("debug attack OFF");
      OnSee(false);
    }

    [Serializable]
    public class AttackUpgrade
    {
      [Range(0f, 15f)]
      public float attackPreDelay = 0f;
      [Range(0.1f, 15f)]
      [SerializeField]
      public float attackPeriod = 1f;
      [Range(0f, 15f)]
      public float reloadDelay = 0f;
      [Range(1, 50)]
      public int attacksPerBurst = 1;
    }
    
    public Transform AnglePivot
    {
      get
      {
        if (_anglePivot == null)
          _anglePivot = transform;
        return _anglePivot;
      }

      set { _anglePivot = value; }
    }

    public void ApplyLevel(int level)
    {
      currentGrade = GetUpgrade(level);
    }

    public AttackUpgrade GetUpgrade(int level)
    {
      // Levels out of range are clamped to the first or last grade.
      return grades[Mathf.Clamp(level, 0, grades.Length - 1)];
    }

    private void OnDrawGizmosSelected()
    {
    }
  }
}
