/*
 * Runs its Executable on a fixed-update schedule. After one frame and half a period it executes,
 * then again every period. It stops after `times` executions when `times` is positive, and never
 * otherwise.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;
using UnityEngine.Networking;

namespace TDCore
{
  [AddComponentMenu("TDCore/Unit/Logic/Repeat")]
  public class Repeat : Logic
  {
    protected Executable action;

    [Range(0.1f, 15f)]
    public float period = 1f;
    public int times = -1;

    protected override void Awake()
    {
      base.Awake();
      action = GetComponent<Executable>();
    }

    protected virtual void OnEnable()
    {
      StartCoroutine(RepeatRoutine());
    }

    private IEnumerator RepeatRoutine()
    {
      yield return new WaitForEndOfFrame();

      // With a period of 1 and a fixed step of 0.02, this waits 25 steps first, then 50 between
      // executions.
      int fixedUpdatesCountPredelay = Mathf.RoundToInt(period * 0.5f / Time.fixedDeltaTime);
      int fixedUpdatesCountPeriod = Mathf.Max(1, Mathf.RoundToInt(period  / Time.fixedDeltaTime));
      int timesLeft = times;
      WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();

      for (int i = 0; i < fixedUpdatesCountPredelay; ++i)
        yield return waitForFixedUpdate;

      while (true)
      {
        action.Execute();
        // A `times` of 3 gives exactly three executions. With 0 or -1 the count never reaches
        // zero, so the loop runs forever.
        if (timesLeft > 0 && --timesLeft == 0)
          break;

        for (int i = 0; i < fixedUpdatesCountPeriod; ++i)
          yield return waitForFixedUpdate;
      }
    }
  }
}
