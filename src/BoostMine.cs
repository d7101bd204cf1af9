/*
 * Places itemsCount boosts, spaced evenly on a circle of the given radius around this object,
 * through the local player's SpawnBoost. The pattern is rotated by a random start angle.
 */
using UnityEngine;
using TDCore;

public class BoostMine : BoostBase
{
    public int itemsCount = 3;
    public float radius = 0.1f;

    protected override void InstantiatePrefab()
    {
        if (PlayerController.LocalInstance == null)
            return;

        // Example: itemsCount 3 gives 2π/3 radians (120°) between items. With itemsCount 0 the
        // loop never runs.
        var deltaAngle = 2f * Mathf.PI / itemsCount;
        var startAngle = UnityEngine.Random.Range(0f, Mathf.PI);
        for (var i = 0; i < itemsCount; i++)
        {
            var itemAngle = startAngle + i * deltaAngle;
            var itemOffset = new Vector3(Mathf.Cos(itemAngle) * radius, 0, Mathf.Sin(itemAngle) * radius);
            PlayerController.LocalInstance.SpawnBoost(_boostSpawnPrefab, transform.position + itemOffset, transform.rotation);
        }
    }
}
