/*
 * Matches a hero prefab name, or a live hero object, to its HeroInfo entry by scanning the heroes
 * array, so scene instances resolve to their prefab's entry.
 */
using UnityEngine;

namespace TDCore
{
	[CreateAssetMenu(fileName = "HeroesInfo", menuName = "TDCore/HeroesInfo", order = 1)]
	public partial class HeroesInfo : ScriptableObject
	{
		[System.Serializable]
		public partial class HeroInfo
		{
			public Sprite thumbnail;
			public Sprite image;
			public AbilityBase[] abilities;

			public string Name
			{
				get { return prefab ? prefab.name : string.Empty; }
			}
		}

		public HeroInfo[] heroes;
		
		public HeroInfo this[string prefabName]
		{
			get
			{
				// Cuts a name like "Knight(Clone)" to "Knight"; a '(' at index 0 is left in place.
				var cloneNameStart = prefabName.IndexOf('(');
				if (cloneNameStart > 0)
					prefabName = prefabName.Substring(0, cloneNameStart);
				
				foreach (var info in heroes)
				{
					if (info.prefab && info.prefab.name == prefabName)
						return info;
				}
				// Returns null when no prefab has the name.
				return null;
			}
		}
		
		public HeroesInfo.HeroInfo this[GameObject heroObject]
		{
			get { return heroObject ? this[heroObject.name] : null; }
		}
	}
}
