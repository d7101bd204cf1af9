/*
 * Spawns a random prefab at a random spawn point every period seconds, for as long as the object
 * stays active. Each new unit can be registered with the battle manager under a team taken from
 * this object's tag. If the unit has a Move component, it is set to follow the nearest path from
 * the first container that finds one.
 */
using UnityEngine;
using System.Collections;

namespace TDCore
{
    public partial class SimpleSpawner : MonoBehaviour
    {
        public Transform[] spawnPoints;
        public bool useOnlySpawnPointsPosition = false;

        public float period = 5f;
        
        public bool handleByBattleManager = true;
        public bool autoSetPath = true;

        void Awake()
        {
            // The coroutine is started only once, in Awake, so deactivating the object ends
            // spawning for good.
            StartCoroutine(Spawner());
        }

        private IEnumerator Spawner()
        {
            while (true)
            {
                // The first spawn comes after one full period, not at start.
                yield return new WaitForSeconds(period);
                Spawn();
            }
        }

        public void Spawn()
        {
            if (prefabs != null && prefabs.Length > 0 && spawnPoints != null && spawnPoints.Length > 0)
            {
                // Random.Range with int arguments excludes the upper bound, so every index it
                // returns is valid.
                var prefab = prefabs[Random.Range(0, prefabs.Length)];
                var point = spawnPoints[Random.Range(0, spawnPoints.Length)];
                // Creates either a root object at the point's position with the prefab's own
                // rotation, or a child of the point that keeps the prefab's local transform.
                GameObject unit = useOnlySpawnPointsPosition ?
                    Instantiate(prefab, point.transform.position, prefab.transform.rotation)
                    : Instantiate(prefab, point, false);
                if (handleByBattleManager && BattleManager.Instance)
                {
                    BattleManager.Instance.ProcessUnitSpawn(unit, (BattleManager.TeamId)transform.tag, true);
                }

                var move = unit.GetComponent<Move>();
                if (autoSetPath && move != null && PathsContainer.Instances.Values.Count > 0)
                {
                    foreach (var pathsContainer in PathsContainer.Instances.Values)
                    {
                        var closestPath = pathsContainer.GetNearestPath(unit.transform.position);
                        if (closestPath != null)
                        {
                            move.FollowPath(closestPath, true);
                            break;
                        }
                    }
                    
                }
            }

        }
    }
}
