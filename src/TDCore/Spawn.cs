/*
 * A Damage action that, on the server, instantiates spawnPrefab instead of hitting directly.
 * Execute picks a shot point, either at random or in order from _shotPoints; when that list is
 * empty, it is filled with children tagged ShotPoint. The overridable GetSpawnPosition and
 * GetSpawnRotation then give the pose. Sight layers, damage and the target are copied onto any
 * network wrapper or RocketFly on the new object, which is then registered with BattleManager
 * under a team taken from this object's tag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TDCore
{
	[AddComponentMenu("TDCore/Unit/Spawn")]
	public class Spawn : Damage
	{
		public GameObject spawnPrefab;
		[SerializeField] protected Vector3 spawnAxis = new Vector3(1f, 0f, 1f);
		protected GameObject _lastSpawn;
		protected GameObject[] spawned;
		[SerializeField]
		protected List<Transform> _shotPoints;

		[Tooltip("ordered spawn or random from shot points")]
		[Header("shoot points")]
		public bool useRandomShotPoint = true;

		[SerializeField]
		private bool requireTarget = true;
		public override bool RequireTarget { get { return requireTarget; } }

		protected int _shotPointIndex = -1;

		protected UnityEngine.Networking.NetworkIdentity networkIdentity;

		protected override void Awake()
		{
			base.Awake();
			networkIdentity = GetComponent<UnityEngine.Networking.NetworkIdentity>();
		}

		protected override bool Execute(Health unitHealth)
		{
			if (!BattleManager.Instance || !PlayerController.LocalInstance)
				return false;

			// Without a NetworkIdentity the spawn goes ahead; with one, only the server instance
			// spawns.
			if (networkIdentity != null && !networkIdentity.isServer)
				return false;

			Transform shotPoint = GetNextShotPoint();

			Vector3 position = GetSpawnPosition(shotPoint, unitHealth);
			Quaternion rotation = GetSpawnRotation(shotPoint, unitHealth);

			_lastSpawn = Instantiate(spawnPrefab, position, rotation);

			SpawnedNetworkWrapper spawnedWrapper = _lastSpawn.GetComponent<SpawnedNetworkWrapper>();
			if (spawnedWrapper)
			{
				spawnedWrapper.NetworksightLayers = sight.layers.value;
				spawnedWrapper.NetworkdamageValue = DamageValue;
			}

			RocketNetworkWrapper rocketWrapper = _lastSpawn.GetComponent<RocketNetworkWrapper>();
			if (rocketWrapper)
			{
				rocketWrapper.NetworksightLayers = sight.layers.value;
				rocketWrapper.NetworkdamageValue = DamageValue;

				// When there is no target health, rockets are aimed at this unit's own identity,
				// and RocketFly below falls back the same way.
				var targetIdentity = (unitHealth ? unitHealth.gameObject : this.gameObject).GetComponent<UnityEngine.Networking.NetworkIdentity>();
				if (targetIdentity)
					rocketWrapper.NetworkrocketTarget = targetIdentity.netId;
			}

			RocketFly fly = _lastSpawn.GetComponent<RocketFly>();
			if (fly)
				fly.target = unitHealth ? unitHealth.transform : this.transform;

			BattleManager.Instance.ProcessUnitSpawn(_lastSpawn, (BattleManager.TeamId)this.tag, true);

			return true;
		}

		protected virtual Vector3 GetSpawnPosition(Transform shotPoint = null, Health unitHealth = null)
		{
			return shotPoint == null ? transform.position : shotPoint.position;
		}

		protected virtual Quaternion GetSpawnRotation(Transform shotPoint = null, Health unitHealth = null)
		{
			// Rotation fallback order: the shot point's rotation, then facing the target, then the
			// prefab's own rotation.
			if (shotPoint != null)
				return shotPoint.rotation;
			else if (unitHealth != null)
				return Quaternion.LookRotation(unitHealth.transform.position - transform.position);
			else
				return spawnPrefab.transform.rotation;
		}

		// ------------- shot points -------------
		private Transform GetNextShotPoint()
		{
			FindShotPoints();

			if (_shotPoints == null)
				return null;

			int shotPointsCount = _shotPoints.Count;
			if (shotPointsCount < 1)
				return null;

			if (useRandomShotPoint)
				return _shotPoints[UnityEngine.Random.Range(0, shotPointsCount)];

			// _shotPointIndex starts at -1, so the increment gives 0 before Mod with the point
			// count is applied on the first ordered call.
			ShotPointIndex++;
			return _shotPoints[ShotPointIndex];
		}

		private int ShotPointIndex
		{
			get { return _shotPointIndex; }
			set
			{
				if (_shotPoints == null)
					return;

				_shotPointIndex = value.Mod(_shotPoints.Count);
			}
		}

		private void FindShotPoints()
		{
			// Searches only when the list is empty, so lists set in the inspector or through
			// SetShotPoints are kept. When no child is tagged, the search runs again on every
			// call.
			if (_shotPoints != null && _shotPoints.Count > 0)
				return;

			_shotPoints = new List<Transform>();
			foreach (Transform point in GetComponentsInChildren<Transform>())
			{
				if (point.CompareTag("ShotPoint"))
					_shotPoints.Add(point);
			}
		}

		public bool SetShotPoints(List<Transform> newShotPoints, int shotPointIndex = 0)
		{
			// A null or empty list is rejected and the current points stay.
			if (newShotPoints == null || newShotPoints.Count < 1)
				return false;

			_shotPoints = newShotPoints;
			ShotPointIndex = shotPointIndex;

			return true;
		}
	}
}
