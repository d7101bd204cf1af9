/*
 * Drops an air strike around this object: Start runs two coroutines in the same frame. ShowFX
 * spawns fxAmount projectiles, each launched from a point heightFrom above the object toward a
 * random ground point within radiusTo, and each timed to land after half of duration.
 * DelayedDamage waits that same half duration, then deals fxAmount equal hits on the same spacing,
 * so each hit lines up with a landing. Example: duration 1 and fxAmount 3 give a 0.5 s delay and
 * about 0.167 s between hits.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using TDCore;

public class BoostEffectAirStrike : MonoBehaviour
{
    [Header("editor")]
    public LayerMask layers;
    [SerializeField] BoostEffectAirStrikeFX _fxPrefab = null;
    public RangeFloat damage = new RangeFloat(1f, 2f);
    [Range(1, 50)]
    public int fxAmount = 3;
    public float fxRandomAngleRange = 30f;
    [Range(0f, 10f)]
    public float duration = 1f;
    [Range(0f, 10f)]
    public float heightFrom = 3f;
    [Range(0f, 10f)]
    public float radiusFrom = 1f;
    [Range(0f, 10f)]
    public float radiusTo = 3f;

    void Start()
    {
        StartCoroutine(ShowFX());
        StartCoroutine(DelayedDamage());
    }

    /// <summary>
    /// Damage is rolled once, then split evenly, e.g. a roll of 1.5 with fxAmount 3 gives 0.5 per
    /// hit. When duration is about zero, wait stays null, and yielding null spaces the hits one
    /// frame apart.
    /// </summary>
    IEnumerator DelayedDamage()
    {
        WaitForSeconds wait = null;
        float halfDuration = duration / 2f;

        if (duration > Mathf.Epsilon)
            wait = new WaitForSeconds(halfDuration / fxAmount);

        yield return new WaitForSeconds(halfDuration);

        float totalDamage = damage.Random;
        float damagePerHit = totalDamage / fxAmount;
        for (int i = 0; i < fxAmount; i++)
        {
            DoDamage(damagePerHit);

            yield return wait;
        }
    }

    /// <summary>
    /// Hits everything on the chosen layers within radiusTo of the strike centre, not only the
    /// points where projectiles landed.
    /// </summary>
    void DoDamage(float amount)
    {
        var colliders = Physics.OverlapSphere(transform.position, radiusTo, layers.value);

        foreach (var hitCollider in colliders)
        {
            // Health is looked up on the collider's parent, so a collider with no parent is
            // skipped.
            Transform hitTransform = hitCollider.transform.parent;
            if (hitTransform == null)
                continue;
            Health health = hitTransform.GetComponent<Health>();
            
            // Objects carrying this strike's own tag are spared, so the strike's own side is not
            // damaged.
            if(health != null && health.IsAlive && hitTransform.CompareTag(tag) == false)
                health.Change(-amount, Health.ChangeCause.DamagePhysical);
        }
    }

    IEnumerator ShowFX()
    {
        if (_fxPrefab != null)
        {
            WaitForSeconds wait = null;
            float halfDuration = duration / 2f;

            if (duration > Mathf.Epsilon)
                wait = new WaitForSeconds(halfDuration / fxAmount);


            Transform tr = transform;

            for (int i = 0; i < fxAmount; i++)
            {
                Vector3 from = tr.position;
                from.y += heightFrom;

                // insideUnitSphere with y zeroed gives a horizontal offset no longer than the
                // radius; radiusFrom spreads the launch points and radiusTo spreads the targets.
                Vector3 offset = Random.insideUnitSphere * radiusFrom;
                offset.y = 0f;
                from += offset;

                Vector3 to = tr.position;
                offset = Random.insideUnitSphere * radiusTo;
                offset.y = 0f;
                to += offset;

                Vector3 delta = to - from;

                BoostEffectAirStrikeFX fx = Instantiate(_fxPrefab, from, Quaternion.LookRotation(delta), tr);
                // Speed is distance divided by half the duration, so every projectile reaches its
                // target in the same time whatever its path length.
                fx.speed = delta.magnitude / halfDuration;

                yield return wait;
            }
        }
    }
}
