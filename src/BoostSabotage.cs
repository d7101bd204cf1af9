/*
 * Applies a timed TemporaryAttackTeammates effect to the tapped object's root when that root does
 * not carry the local player's team tag. The override of InstantiatePrefab is empty, so no prefab
 * is spawned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TDCore;

public class BoostSabotage : BoostBase
{
    public float duration = 10f;

    protected override void OnTap(PointerSelector.Event touchEvent)
    {
        if (touchEvent.startHitObject.transform == null)
            return;

        selectedGameObject = touchEvent.startHitObject.transform.root.gameObject;

        // Base tap handling runs only after these checks, so tapping an own-team object or having
        // no local player does nothing.
        if (PlayerController.LocalInstance == null || selectedGameObject.CompareTag(PlayerController.LocalInstance.Team))
            return;

        base.OnTap(touchEvent);

        TemporaryAttackTeammates sabotage = selectedGameObject.GetComponent<TemporaryAttackTeammates>();
        // An effect already running is stopped and reused instead of adding a second component, so
        // the timer restarts at the full duration.
        if (sabotage)
            sabotage.Stop();
        else
            sabotage = selectedGameObject.AddComponent<TemporaryAttackTeammates>();

        sabotage.Run(duration);
    }

    protected override void InstantiatePrefab()
    {
        
    }
}
