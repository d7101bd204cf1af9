/*
 * Spawns objects near paths around the shot point, on the x-z plane. On the first spawn with a
 * shot point, FindAllNearPathsPoints casts a fan of rays against every path in
 * PathsContainer.Instances and caches the points found within range as spawn centers.
 * GetSpawnPosition then tries up to ten random points around those centers, snapping them to the
 * navmesh when enabled, until one is not near an object whose name carries the mark. Execute
 * appends that mark to the name of each spawn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace TDCore
{
	/// <summary>
	/// 2d, x-z axis
	/// </summary>
	public class SpawnNearPath : SpawnInSight
	{
		[Range(0, 5)]
		[Tooltip("set to 0 auto-calc (32% radius from sight)")]
		[Header("paths")]
		public float spawnAreaRadius;

		[Range(0, 1)]
		[Tooltip("set to 0 to disable checking nearby object by mark")]
		public float spawnRadiusToOther = 0.1f;

		[Tooltip("unique mark added to spawned name to detect near")]
		public string mark = "@spawned";
		private List<Vector3> _spawnCenters;

		public SpawnNearPath()
		{
			_spawnCenters = new List<Vector3>();
		}

		protected override void Awake()
		{
			base.Awake();

			if (spawnAreaRadius < Mathf.Epsilon)
				spawnAreaRadius = sight.Radius * 0.381966f;
		}

		protected override bool Execute(Health unitHealth)
		{
			bool ok = base.Execute(unitHealth);
			MarkSpawned(_lastSpawn);

			return ok;
		}

		protected override Vector3 GetSpawnPosition(Transform shotPoint = null, Health unitHealth = null)
		{
			FindAllNearPathsPoints(shotPoint);

			if (_spawnCenters == null || _spawnCenters.Count < 1)
				return base.GetSpawnPosition(shotPoint, unitHealth);

			// If all ten attempts land near a marked object, the tenth candidate is used anyway.
			Vector3 position = shotPoint.position;
			for (int i = 0; i < 10; i++)
			{
				Vector3 randomSpawnCenter = _spawnCenters[Random.Range(0, _spawnCenters.Count)];

				Vector3 randomSpawn = Random.insideUnitSphere * spawnAreaRadius;
				randomSpawn = Vector3.Scale(randomSpawn, spawnAxis);

				position = randomSpawnCenter + randomSpawn;

				NavMeshHit navHit;
				if (useNavigation && NavMesh.SamplePosition(position, out navHit, sight.Radius, NavMesh.AllAreas)) //areaMask
					position = navHit.position;

				if (!IsOtherNear(position))
					break;
			}

			return position;
		}

		private bool IsOtherNear(Vector3 position)
		{
			if (spawnRadiusToOther < Mathf.Epsilon)
				return false;

			Collider[] colliders = Physics.OverlapSphere(position, spawnRadiusToOther);
			foreach (Collider c in colliders)
			{
				if (c == null)
					continue;

				if (IsMarked(c.gameObject))
					return true;
			}

			return false;
		}

		private void MarkSpawned(GameObject go)
		{
			if (go != null && !IsMarked(go))
				go.name += mark;
		}

		private bool IsMarked(GameObject go)
		{
			return go != null && go.name.Contains(mark);
		}

		/// <summary>
		/// calc on spawn: in real-time too long
		/// </summary>
		private void FindAllNearPathsPoints(Transform shotPoint)
		{
			// Centers are computed once and cached, so paths added or moved later are not taken
			// into account.
			if (_spawnCenters != null && _spawnCenters.Count > 0)
				return;

			if (shotPoint == null)
				return;

			var pathsDict = PathsContainer.Instances;
			if (pathsDict == null || pathsDict.Count < 1)
				return;

			float maxRange = sight.Radius + spawnAreaRadius;
			// With a sight radius of 10 and an area radius of 3.82, PI*10/3.82 is about 8.22,
			// giving 9 rays 40 degrees apart.
			int steps = Mathf.CeilToInt(Mathf.PI * sight.Radius / spawnAreaRadius);
			float deltaAngle = Mathf.PI * 2 / steps;

			for (int step = 0; step < steps; step++)
			{
				float angle = step * deltaAngle;
				Vector3 direction = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle));
				Ray ray = new Ray(shotPoint.position, direction);
				float rayLength = float.MaxValue;

				foreach (var paths in pathsDict.Values)
					foreach (var path in paths)
					{
						float pathRayLength;
						path.Raycast(ray, out pathRayLength);

						rayLength = Mathf.Min(rayLength, pathRayLength);
					}

				// A hit inside sight becomes a center at the hit point. A hit beyond sight but
				// within sight plus area radius is pulled back to the sight edge. A ray whose
				// nearest hit is at maxRange or farther adds nothing.
				if (rayLength < sight.Radius)
					_spawnCenters.Add(shotPoint.position + direction * rayLength);
				else if (rayLength < maxRange)
					_spawnCenters.Add(shotPoint.position + direction * sight.Radius);
			}
		}

		void OnDrawGizmosSelected()
		{
		}
	}
}
