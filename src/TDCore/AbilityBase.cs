/*
 * Base for abilities that live as networked objects. Awake trims the name at its last '(', so
 * "Shield(Clone)" becomes "Shield"; the server spawns the object in Start and unspawns it in
 * OnDestroy. Init stores the level and owner. The Owner setter parents the object under its owner
 * and marks the owner bit dirty, so OnSerialize sends the owner and clients set it through the
 * same setter in OnDeserialize. Init then copies the owner's team tag and calls OnInitialized,
 * first waiting for a tag change while the owner is still "Untagged".
 */
using UnityEngine;
using UnityEngine.Networking;

namespace TDCore
{
	public abstract partial class AbilityBase : NetworkBehaviour
	{
        private const uint syncBitOwner = 1u;

        int _level;
        public int Level
        {
            get { return _level; }
            private set { _level = value; }
        }

        public GameObject Owner { get { return _owner; } private set
        {
            _owner = value;
            if (Owner && Owner.transform != transform.parent)
                transform.SetParent(Owner.transform, true);
            SetDirtyBit(syncBitOwner);
        } }

		protected virtual void Awake()
		{
			int i = name.LastIndexOf('(');
			if (i>0)
				name = name.Substring(0, i);
		}
		
        protected virtual void Start()
        {
            if (NetworkServer.active)
                NetworkServer.Spawn(gameObject);
        }

		protected virtual void OnDestroy()
		{
			if (NetworkServer.active)
                NetworkServer.UnSpawn(gameObject);
		}

		public virtual void Init(int level, GameObject owner)
		{
            Level = level;
            Owner = owner;
			UseOwnerTeamTag(Owner.tag);
		}

		private void UseOwnerTeamTag(string tag)
		{
			TagNetworkSync ownerTeamTag = Owner.GetComponent<TagNetworkSync>();
			// With no TagNetworkSync on the owner, this returns before OnInitialized.
			if (ownerTeamTag == null)
				return;

			if(tag=="Untagged")
			{
				ownerTeamTag.OnTagChanged.AddListener(UseOwnerTeamTag);
				return;
			}

			Owner.GetComponent<TagNetworkSync>().OnTagChanged.RemoveListener(UseOwnerTeamTag);

			TagNetworkSync teamTag = base.GetComponent<TagNetworkSync>();
			if(teamTag != null)
				teamTag.Tag = tag;

			OnInitialized();
		}

		protected virtual void OnInitialized()
		{
		}

		public virtual bool Execute()
		{
			return true;
		}

		public virtual float GetFloatValue(int level, GameObject owner)
		{
			return 0;
		}

		public override bool OnSerialize(NetworkWriter writer, bool initialState)
		{
			writer.Write(Owner);
			return true;
		}

		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
			Owner = reader.ReadGameObject();
		}
	}
}
