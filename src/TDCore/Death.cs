/*
 * Ends a unit's life once its Health reaches zero. The server runs the death effects locally,
 * sends them to clients through an RPC and reports the despawn to BattleManager. On each client
 * the effects raise OnWillDie and spawn deathPrefab at the pivot, or at the unit when no pivot is
 * set.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;

namespace TDCore
{
	[AddComponentMenu("TDCore/Unit/Death")]
	public partial class Death : NetworkBehaviour
	{
		public readonly UnityEvent OnWillDie = new UnityEvent();

		public Transform deathPrefabPivot;

		protected virtual void Awake()
		{
			//for calc overkill!
			Health health = GetComponentInParent<Health>() ?? GetComponent<Health>();
			if (health)
				health.onHealthChange.AddListener(OnHealthChanged);
		}

		[ServerCallback]
		private void OnHealthChanged(float delta, Health health, Health.ChangeCause cause)
		{
			if (!NetworkServer.active)
				return;

			// Every health change is checked, so any hit that takes Current to 0 or below triggers
			// the death.
			if (health.Current <= 0)
				ServerDie();
		}

		[ServerCallback]
		public void ServerDie()
		{
			if (!NetworkServer.active)
				return;

			RpcDie();
			ClientDie();

			if (BattleManager.Instance)
				BattleManager.Instance.ProcessUnitDespawn(this.gameObject, true);	// call from server only!
		}

		[ClientRpc]
		private void RpcDie()
		{
			ClientDie();
		}

		[ClientCallback]
		private void ClientDie()
		{
			if (!NetworkClient.active)
				return;

			OnWillDie.Invoke();

			if (deathPrefab)
			{
				if (deathPrefabPivot)
					Instantiate(deathPrefab, deathPrefabPivot.position, deathPrefab.transform.rotation);
				else
					Instantiate(deathPrefab, transform.position, deathPrefab.transform.rotation);
			}
		}

	}
}
