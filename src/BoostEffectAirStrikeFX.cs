/*
 * Moves a strike projectile forward along its own facing each frame until it falls to moveAboveY,
 * then spawns hitPrefab once under the same parent with a random yaw.
 */
using UnityEngine;

public partial class BoostEffectAirStrikeFX : MonoBehaviour
{
    public float speed = 1f;
    public float moveAboveY = 0.1f;

    void Update()
    {
        Transform tr = transform;

        if (tr.position.y > moveAboveY)
            tr.Translate(0f, 0f, speed * Time.deltaTime, Space.Self);
        else
        {
            if (hitPrefab != null)
                Instantiate(hitPrefab, tr.position, Quaternion.Euler(0f, Random.Range(0, 360), 0f), tr.parent);

            // Clearing hitPrefab makes the impact spawn happen only once, even though Update keeps
            // running after landing.
            hitPrefab = null;
        }
    }
}
