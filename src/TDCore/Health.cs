/*
 * Holds a unit's hit points for each upgrade grade and changes them on the server, with armor
 * reduction applied. Each entry in grades is a Params with a total and a list of Armor entries
 * sorted by ChangeCause, and ApplyLevel picks one and refills Current. Change scales the delta by
 * the matching armor, clamps the result to 0..Total, and raises onHealthChange on the server and,
 * through RpcChange, on clients. The _current sync hook also raises the event on clients, with the
 * cause Other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;

namespace TDCore
{
	[AddComponentMenu("TDCore/Unit/Health")]
	public class Health : NetworkBehaviour, IUpgradableComponent
	{
		#region enums

		public enum ChangeCause
		{
			DamagePhysical = 0,
			DamageElectric,
			DamageLaser,
			DamageFire,
			Heal,
			Regeneration,
			Other = -1,
		}

		#endregion  // enums

		#region nested classes

		[Serializable]
		public class Params : ISerializationCallbackReceiver
		{
			public float total = 1;

			// dictionary not supported by the unity editor
			[SerializeField]
			private List<Armor> armors = new List<Armor>();

			//получить текущее или создать новое
			public Armor GetArmor(ChangeCause type, bool createIfNotExist)
			{
				// BinarySearch needs the list sorted by type, which OnBeforeSerialize keeps. When
				// the type is missing, it returns the bitwise complement of the insertion point.
				int index = armors.BinarySearch(type);
				if (index < 0)   // not found
				{
					if (createIfNotExist)
					{
						// With Physical and Heal present, Fire is missing and the search returns
						// ~1, so the new armor goes in at index 1 and the order stays sorted.
						index = ~index;
						armors.Insert(index, type);  // insert and return new armor (value passed to the ctor)
					}
					else
					{
						return null;
					}
				}

				return armors[index];
			}

			#region // serialization issue, but custom editor required to fix individually and preview
			public void RemoveArmor(Armor armor)
			{
				armors.Remove(armor);
			}
			public void RemoveArmor(List<Armor> armorsList)
			{
				armors.RemoveAll(a => armorsList.Contains(a));
			}

			public void OnBeforeSerialize()
			{
				armors.Sort();
			}

			public void OnAfterDeserialize()
			{
			}
			#endregion
		}

		[Serializable]
		public class Armor : IComparable<Armor>
		{
			public ChangeCause type;
			public float saveRatio;

			public static implicit operator Health.Armor(Health.ChangeCause t)
			{
				return new Health.Armor { type = t };
			}

			// implement IComparable<Armor>
			public int CompareTo(Armor other)
			{
				// Subtracting the enum values orders armors by type, so Other (-1) sorts before
				// DamagePhysical (0).
				return type - other.type;
			}
		}

		public class UnityEventFloatHealthChanger : UnityEvent<float, Health, ChangeCause> { }

		#endregion  // nested classes

		public UnityEventFloatHealthChanger onHealthChange = new UnityEventFloatHealthChanger();

		[AlwaysFoldout]
		[SerializeField]
		private Params[] grades;

		[NonSerialized, SyncVar]
		public Params currentGrade;

		public float Total { get { return currentGrade.total; } }

		public void SetTotal(float value, bool fillCurrent)
		{
			if (fillCurrent)
				Current = value;
			else
				Current *= value / currentGrade.total;

			currentGrade.total = value;
		}

		public Armor GetArmor(ChangeCause type, bool createIfNotExist = true)
		{
			return currentGrade.GetArmor(type, createIfNotExist);
		}

		[SyncVar(hook = "SyncCurrent")]
		private float _current;

		public float Current
		{
			get { return _current; }
			private set { _current = value; }
		}

		private void SyncCurrent(float value)
		{
			// The hook receives the new synced value before Current is set, so the delta is
			// measured against the old value.
			float deltaValue = value - Current;

			Current = value;
			onHealthChange.Invoke(deltaValue, this, ChangeCause.Other);
		}

		public bool IsAlive { get { return Current > Mathf.Epsilon; } }
		public bool IsFull { get { return Total - Current < Mathf.Epsilon; } }

		public void ApplyLevel(int level)
		{
			// Levels are clamped to the array bounds. Params is a class, so currentGrade refers to
			// that grades entry, and SetTotal writes into it.
			this.currentGrade = grades[Mathf.Clamp(level, 0, grades.Length - 1)];
			SetTotal(Total, true);
		}

		public float GetUpgrade(int level)
		{
			return grades[Mathf.Clamp(level, 0, grades.Length - 1)].total;
		}

		private void Reset()
		{
			if (grades == null || grades.Length == 0)
				grades = new Params[1];
		}

		protected virtual void Awake()
		{
			ApplyLevel(0);
		}

		[ServerCallback]
		public void Change(float delta, ChangeCause cause)
		{
			if (!NetworkServer.active)
				return;

			Armor armor = GetArmor(cause, false);
			if (armor != null)
				delta *= 1 - armor.saveRatio;

			// deltaValue is the change actually applied: at Current 10, a delta of -30 clamps to
			// 0, so deltaValue is -10.
			float newCurrent = Mathf.Clamp(Current + delta, 0, Total);
			float deltaValue = newCurrent - Current;

			// Nothing is raised or sent when there is no change, such as a heal at full health.
			if (Mathf.Approximately(deltaValue, 0))
				return;

			Current = newCurrent;

			onHealthChange.Invoke(deltaValue, this, cause);
			RpcChange(deltaValue, cause);
		}

		[ClientRpc]
		private void RpcChange(float delta, ChangeCause cause)
		{
			onHealthChange.Invoke(delta, this, cause);
		}

		#region context menu

		[ContextMenu("SetTo 0%")]
		private void SetToMin()
		{
			Change(-Current, ChangeCause.Other);
		}

		[ContextMenu("SetTo 50%")]
		private void SetToHalf()
		{
			Change(Total * 0.5f - Current, ChangeCause.Other);
		}

		[ContextMenu("SetTo 100%")]
		private void SetToMax()
		{
			Change(Total - Current, ChangeCause.Other);
		}

		#endregion  // context menu
	}
}
