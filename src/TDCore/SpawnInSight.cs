/*
 * A Spawn variant that keeps at most one live object per visible slot and scatters each spawn
 * randomly within the sight radius. Execute claims the first null slot in spawned, which is sized
 * to sight.MaxVisible, and stores the new object there. A destroyed Unity object compares equal to
 * null, so its slot becomes free again.
 */
using UnityEngine;
using UnityEngine.AI;

namespace TDCore
{
	[RequireComponent(typeof(Sight))]
	public class SpawnInSight : Spawn
	{
		[Tooltip("spawn on navigation map")]
		[Header("random spawn")]
		public bool useNavigation;
		[Range(0, 10)]
		[Tooltip("spawned above this range from shot point")]
		public float minRange;

		public SpawnInSight()
		{
			spawnAxis = Vector3.zero;	// set to full sphere, not circle
		}

		protected override void Awake()
		{
			base.Awake();

			if (spawned == null || spawned.Length < 1)
				spawned = new GameObject[sight.MaxVisible];
		}

		protected override bool Execute(Health unitHealth)
		{
			int slotIndex = FreeSlotIndex;
			if (slotIndex < 0)
				return false;

			bool ok = base.Execute(unitHealth);
			if (ok)
				spawned[slotIndex] = _lastSpawn;

			return ok;
		}

		protected override Vector3 GetSpawnPosition(Transform shotPoint = null, Health unitHealth = null)
		{
			Vector3 position = base.GetSpawnPosition(shotPoint, unitHealth);

			Vector3 randomSpawn = Random.insideUnitSphere * sight.Radius;
			randomSpawn.x *= spawnAxis.x;
			randomSpawn.y *= spawnAxis.y;
			randomSpawn.z *= spawnAxis.z;

			// Offsets shorter than minRange are pushed out to exactly minRange: with minRange 2,
			// an offset of length 0.5 becomes length 2 in the same direction.
			if (randomSpawn.sqrMagnitude < minRange * minRange)
			{
				randomSpawn.Normalize();
				randomSpawn *= minRange;
			}

			position += randomSpawn;

			NavMeshHit navHit;
			if (useNavigation && NavMesh.SamplePosition(position, out navHit, 10000, NavMesh.AllAreas)) //areaMask
				position = navHit.position;

			return position;
		}

		protected int FreeSlotIndex
		{
			get
			{
				if (spawned == null || spawned.Length < 1)
					return -1;

				for (int i = 0; i < spawned.Length; i++)
				{
					if (spawned[i] == null)
						return i;
				}

				return -1;
			}
		}
	}
}
