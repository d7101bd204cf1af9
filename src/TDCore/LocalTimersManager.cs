/*
 * Holds the saved timers, each id at most once. Update polls them about once every Interval
 * seconds and drops any that have expired. _timers is created only by Initialize or Deserialize,
 * which SaveManager calls during its load, so Add, Get and Remove need that load to have run
 * first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Newtonsoft.Json;

namespace TDCore
{
	public class LocalTimersManager : Singleton<LocalTimersManager>, ISavable
	{
		public float Interval = 1.0f;

		private List<LocalTimer> _timers;
		private float _time;

		protected override void Awake()
		{
			base.Awake();

			if (Singleton<SaveManager>.Instance != null)
				Singleton<SaveManager>.Instance.Add(this);
		}

		private void Update()
		{
			_time += Time.deltaTime;
			if(_time > Interval)
			{
				Iterate();
				// Reset to zero rather than reduced, so leftover time past Interval is discarded.
				_time = 0;
			}
		}

		private void Iterate()
		{
            // Iterates over a copy because expiry handlers may call Add or Remove on _timers while
            // it runs.
            _timers.ToList().ForEach(t => t.Iterate());
            if(_timers.Any(t => t.isExpired))
                _timers.RemoveAll(t => t.isExpired);
        }

		public void Add(LocalTimer timer)
		{
			// Removing first keeps ids unique; a new timer replaces an old one with the same id.
			Remove(timer.id);
			_timers.Add(timer);
		}

		public void Remove(string id)
		{
            var timer = _timers.FirstOrDefault(t => t.id == id);
			if(timer != null)
			{
				_timers.Remove(timer);
			}
		}

		public LocalTimer Get(string id)
		{
            return _timers.FirstOrDefault(t => t.id == id);
        }

		#region ISavable

		public string SaveId { get { return "LocalTimers"; } }

		public string Serialize()
		{
			return JsonConvert.SerializeObject(_timers);
		}

		public bool Deserialize(string serialized)
		{
			try
			{
                _timers = JsonConvert.DeserializeObject<List<LocalTimer>>(serialized);
				// An empty list is a valid load; only a null result makes SaveManager call
				// Initialize.
				return _timers != null;
			}
			catch (Exception e)
			{
				Debug.LogError("Can't deserialize: " + e);
			}
			return false;
		}

		public void Initialize()
		{
            _timers = new List<LocalTimer>();
		}

		#endregion
	}
}
