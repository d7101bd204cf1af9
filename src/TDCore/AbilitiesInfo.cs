using System.Collections.Generic;
using UnityEngine;

namespace TDCore
{
	/// <summary>
	/// All data about abilities spread around options: pricing, upgrades, visual, etc.
	/// Instead of just specifying costs for every ability at every place, providing convenient centralized way to operate
	/// with that data
	/// 
	/// CAUTION: This object isn't scene-dependent, so avoid referencing scene objects in fields. Anyways it's impossible to 
	/// reference scene objects since this class in placed into Resources folder, but still looks at least contradictory to 
	/// assume we'll have references inside the object
	/// </summary>
	[CreateAssetMenu(fileName = "AbilitiesInfo", menuName = "TDCore/AbilitiesInfo", order = 1)]
	public class AbilitiesInfo : ScriptableObject
	{
		[System.Serializable]
		public class AbilityInfo
		{
			public AbilityBase prefab;
			public Sprite icon;
			public int maxLevel = 3;

			public string Name
			{
				get { return prefab ? prefab.name : "null"; }
			}
		}

		public AbilityInfo[] abilities;

		Dictionary<string, AbilityInfo> namedAbilities;
		void OnEnable()
		{
			if (namedAbilities != null)
				return;

			namedAbilities = new Dictionary<string, AbilityInfo>();
			foreach (var info in abilities)
			{
				if (info.prefab != null)
					namedAbilities.Add(info.prefab.name, info);
			}
		}

		public AbilityInfo this[string name]
		{
			get
			{
				AbilityInfo info; 
				return namedAbilities.TryGetValue(name, out info) ? info : null;
			}
		}

		public AbilityInfo this[AbilityBase prefab]
		{
			get { return prefab ? this[prefab.name] : null; }
		}
	}
}
