/*
 * Server-side chase logic. A Sight report starts a coroutine that repeatedly takes the first
 * eligible unit in sight and turns Move toward it. When no eligible unit is left, the unit heads
 * back to a remembered base position. A unit is eligible only if it is near enough to the base
 * and, if it has an AggroLimit, has a free slot; this component holds at most one such slot at a
 * time. Movement started from outside while the routine is idle or yielding sets the Interrupted
 * state, which ends the chase. When that movement stops, the base moves to the new spot and the
 * chase restarts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace TDCore
{
  [AddComponentMenu("TDCore/Unit/Logic/Aggro")]
  [RequireComponent(typeof (Move))]
  [RequireComponent(typeof (Sight))]
  [RequireComponent(typeof (NetworkIdentity))]
  public partial class Aggro : MonoBehaviour
  {
    public enum Mode
    {
      LookAt
    }

    private enum State
    {
      Waiting,
      Aggred,
      ReturnToBase,
      Interrupted
    }

    public Mode currentMode = Mode.LookAt;
    [SerializeField]  private State currentState = State.Waiting;

    private NetworkIdentity networkIdentity;
    private Move move;
    private Sight sight;
    private AggroLimit _targetAgroLimit;

    private Coroutine aggressionRoutine = null;
    private bool canBeInterrupted = true;

    private void Awake()
    {
      targetPosition = basePosition = transform.position;

      networkIdentity = GetComponent<NetworkIdentity>();
      move = GetComponent<Move>();
      sight = GetComponent<Sight>();
    }

    private void OnSpawn()
    {
      enabled = true;
    }

    private void OnEnable()
    {
      // Clients disable the component here. OnSpawn sets enabled again, which repeats this check.
      if (!networkIdentity.isServer)
      {
        enabled = false;
        return;
      }

      move.OnStart.AddListener(OnMovementStart);
      move.OnStop.AddListener(OnMovementStop);
      sight.OnSee.AddListener(OnSee);
    }

    private void OnDisable()
    {
      move.OnStart.RemoveListener(OnMovementStart);
      move.OnStop.RemoveListener(OnMovementStop);
      sight.OnSee.RemoveListener(OnSee);
    }

    /// <summary>
    /// Any Sight notification starts the routine, whether a unit appeared or left. AggressionStart
    /// ignores it while the state is Interrupted or a routine is already running.
    /// </summary>
    private void OnSee(bool see)
    {
      AggressionStart();
    }

    private void OnMovementStart()
    {
      // canBeInterrupted is false while the routine itself drives Move. So only movement begun
      // during its yields, or while it is idle, counts as an interruption.
      if (canBeInterrupted)
        currentState = State.Interrupted;
    }

    private void OnMovementStop()
    {
      if (currentState == State.Interrupted)
      {
        currentState = State.Waiting;

        UpdateBasePosition(true);
        AggressionStart();
      }
      else if (currentState == State.ReturnToBase)
        currentState = State.Waiting;
    }

    private void UpdateBasePosition(bool force)
    {
      // A non-forced update ignores small drift: the base follows the unit only once the unit is
      // farther than Move's stopping distance from it.
      if (force || (basePosition - transform.position).magnitude > move.StoppingDistance)
        basePosition = transform.position;
    }

    private AggroLimit TargetAgroLimit
    {
      get { return _targetAgroLimit; }
      set
      {
        if (_targetAgroLimit)
          _targetAgroLimit.Release();
        // Retain fails on a target whose slots are full, so the property becomes null and no slot
        // is held.
        _targetAgroLimit = value && value.Retain() ? value : null;
      }
    }
    
    private Transform FindTarget()
    {
      // Releases the slot taken on the previous pass, so re-taking the same target does not count
      // twice.
      TargetAgroLimit = null;
      foreach (Transform trans in sight.InSight)
      {
        if (trans == null)
          continue;

        // Units too far from the base are skipped. With a sight radius of 4, the cut-off is about
        // 6.47 units.
        if ((trans.position - basePosition).magnitude > sight.Radius * 1.618034f)
          continue;

        AggroLimit limit = trans.GetComponent<AggroLimit>();
        if (limit != null)
        {
          TargetAgroLimit = limit;
          if (TargetAgroLimit == null)
            continue;
        }

        return trans;
      }

      return null;
    }

    private void AggressionStart()
    {
      if (currentState == State.Interrupted)
        return;

      UpdateBasePosition(false);

      if (aggressionRoutine == null)
        aggressionRoutine = StartCoroutine(Aggression());
    }

    private IEnumerator Aggression()
    {
      canBeInterrupted = false;

      WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();

      currentState = State.Aggred;

      Transform target;
      while ((target = FindTarget()) && currentState == State.Aggred)
      {
        canBeInterrupted = false;

        // 0.0625 is a squared distance, so the target must move more than 0.25 units before a new
        // LookAt is issued.
        if ((targetPosition - target.position).sqrMagnitude > 0.0625f)
        {
          targetPosition = target.position;
          if ((move.Destination - targetPosition).sqrMagnitude > 0.0625f)
            move.LookAt(targetPosition);
        }

        canBeInterrupted = true;
        yield return waitForFixedUpdate;
        canBeInterrupted = false;
      }

      // Reached only when no target is left. An Interrupted exit skips the return to base.
      if (currentState == State.Aggred)
      {
        targetPosition = basePosition;
        move.CurrentMode = Move.Mode.MoveByPath;

        if (move.CurrentMode == Move.Mode.MoveByPath)
          currentState = State.Waiting;
        else
        {
          currentState = State.ReturnToBase;
          move.MoveTo(basePosition);
        }
      }

      aggressionRoutine = null;
      canBeInterrupted = true;
    }

    private void OnDestroy()
    {
      TargetAgroLimit = null;
    }

    private void OnDrawGizmosSelected()
    {
      Gizmos.color = Color.white;
      Gizmos.DrawLine(transform.position, basePosition);
    }
  }
}
