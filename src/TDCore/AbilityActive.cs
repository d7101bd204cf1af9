/*
 * Base for on-demand abilities. Initialization registers the ability with the active abilities
 * manager when one exists, and Execute succeeds only while the owner's cached Health reports
 * alive.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace TDCore
{
	public abstract class AbilityActive : AbilityBase
	{
		public float cooldown;
		protected Health ownerHealth;

		public override void Init(int level, GameObject owner)
		{
			base.Init(level, owner);
			if (Owner == null)
				return;

			ownerHealth = Owner.GetComponent<Health>();
		}

		protected override void OnInitialized()
		{
			if(ActiveAbilitiesManager.Instance)
				ActiveAbilitiesManager.Instance.Add(this);
		}
		
		public sealed override bool Execute()
		{
			// This also returns false when Init found no owner or no Health on it.
			if (ownerHealth && ownerHealth.IsAlive)
			{
				RpcExecute();
				return true;
			}

			return false;
		}
		
		#region Server Calls
		
		[ClientRpc]
		protected virtual void RpcExecute()
		{
			base.Execute();
		}

		#endregion
	}
}
