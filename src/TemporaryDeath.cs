/*
 * A death that does not last (heroes): when the unit's health runs out, the server restores it to
 * full after restoreDelay seconds; Move and the other health listeners follow the change.
 */
using TDCore;
using UnityEngine;
using UnityEngine.Networking;

[RequireComponent(typeof(Health))]
public class TemporaryDeath : MonoBehaviour
{
    public float restoreDelay = 10f;

    private Health health;

    private void Awake()
    {
        health = GetComponent<Health>();
        health.onHealthChange.AddListener(OnHealthChanged);
    }

    [ServerCallback]
    private void OnHealthChanged(float delta, Health changed, Health.ChangeCause cause)
    {
        if (!NetworkServer.active || changed.IsAlive || IsInvoking("Restore"))
            return;
        Invoke("Restore", restoreDelay);
    }

    private void Restore()
    {
        health.Change(health.Total, Health.ChangeCause.Other);
    }
}
