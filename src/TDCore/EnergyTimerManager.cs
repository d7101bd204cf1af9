/*
 * Regenerates energy one point per timer period, up to maxEnergy, by keeping one LocalTimer with
 * id "energyTimer" in LocalTimersManager. Initialize runs after the save loads, in Start if
 * loading already finished, and each time the "Map" scene finishes loading. It either reattaches
 * to the stored timer, or grants catch-up energy for an expired one and starts a fresh timer. Each
 * expiry adds one point and starts the next period, but only while energy is below maxEnergy.
 * OnChange relays the timer to listeners on every tick.
 */
using UnityEngine;

namespace TDCore
{
	public class EnergyTimerManager : Singleton<EnergyTimerManager>
	{
		public int maxEnergy;
		/// <summary>
		/// Seconds per energy point; LocalTimer compares it against elapsed wall-clock seconds.
		/// </summary>
		public float timerDuration = 20.0f;

		private LocalTimer currentTimer;
		public UnityEventLocalTimer OnChange = new UnityEventLocalTimer();

		protected override void Awake()
		{
			base.Awake();

			// Subscribed in Awake because SaveManager loads in its own Start, which may run before
			// this object's Start.
			if (Singleton<SaveManager>.Instance != null)
				Singleton<SaveManager>.Instance.OnLoadComplete.AddListener(OnLoadComplete);
		}

		private void Start()
		{
			// If loading already finished, OnLoadComplete has fired and was missed, so initialize
			// directly.
			if (Singleton<SaveManager>.Instance != null && Singleton<SaveManager>.Instance.Loaded)
			{
				Initialize();
			}

			if (Singleton<SceneLoader>.Instance != null)
				Singleton<SceneLoader>.Instance.OnSceneLoadEnd.AddListener(OnSceneLoadEnd);
		}

		void Initialize()
		{
			if (Singleton<LocalTimersManager>.Instance == null || Singleton<ResourcesManager>.Instance == null)
				return;

			currentTimer = Singleton<LocalTimersManager>.Instance.Get("energyTimer");

			if (currentTimer == null)
			{
				AddTimer();
			}
			else
			{
				// A stored timer can be past its end, for example when time passed while the app
				// was closed. With duration 20, timeGone 65 gives 3 points; at energy 98 of max
				// 100 the clamp grants 2.
				if (currentTimer.isExpired)
				{
					int curEnergy = Singleton<ResourcesManager>.Instance.GetAmount(GameResource.Id.Energy.ToString());
					int increaseAmount = Mathf.FloorToInt(currentTimer.timeGone / currentTimer.duration);

					IncreaseEnergy(Mathf.Clamp(maxEnergy - curEnergy, 0, increaseAmount));

					// Does nothing if energy has reached maxEnergy.
					AddTimer();
				}
				else
				{
					currentTimer.onChanged.RemoveListener(OnFuelTimerChanged);
					currentTimer.onChanged.AddListener(OnFuelTimerChanged);
					currentTimer.onExpired.RemoveListener(OnFuelTimerExpired); // Initialize runs again for the same timer (load, Start, back on Map)
					currentTimer.onExpired.AddListener(OnFuelTimerExpired);
					// Pushes the current remaining time to listeners immediately, without waiting
					// for the next tick.
					OnChange.Invoke(currentTimer);
				}
			}
		}

		void OnLoadComplete()
		{
			Initialize();
		}

		void OnSceneLoadEnd(string sceneName)
		{
			if (sceneName == "Map")
			{
				Initialize();
			}
		}

		private void OnDestroy()
		{
			if (currentTimer != null)
			{
				currentTimer.onChanged.RemoveListener(OnFuelTimerChanged);
				currentTimer.onExpired.RemoveListener(OnFuelTimerExpired);
			}

			if (Singleton<SceneLoader>.Instance != null)
				Singleton<SceneLoader>.Instance.OnSceneLoadEnd.RemoveListener(OnSceneLoadEnd);

			if (Singleton<SaveManager>.Instance != null)
				Singleton<SaveManager>.Instance.OnLoadComplete.RemoveListener(OnLoadComplete);
		}

		void AddTimer()
		{
			if (Singleton<ResourcesManager>.Instance == null)
				return;

			int curEnergy = Singleton<ResourcesManager>.Instance.GetAmount(GameResource.Id.Energy.ToString());

			// At or above maxEnergy no timer is created, and currentTimer keeps its previous
			// reference.
			if (curEnergy < maxEnergy)
			{
				// LocalTimersManager.Add replaces any timer already stored under this id.
				currentTimer = new LocalTimer("energyTimer", timerDuration);
				Singleton<LocalTimersManager>.Instance.Add(currentTimer);

				currentTimer.onChanged.AddListener(OnFuelTimerChanged);
				currentTimer.onExpired.AddListener(OnFuelTimerExpired);
				OnChange.Invoke(currentTimer);
			}
		}

		public void OnFuelTimerChanged(LocalTimer timer)
		{
			OnChange.Invoke((timer));
		}

		/// <summary>
		/// Raised by LocalTimer.Iterate once time runs out; grants one point, then chains the next
		/// period.
		/// </summary>
		public void OnFuelTimerExpired()
		{
			IncreaseEnergy();
			AddTimer();
		}

		public void IncreaseEnergy(int inc = 1)
		{
			if (Singleton<ResourcesManager>.Instance == null)
				return;

			Singleton<ResourcesManager>.Instance.AddResource(GameResource.Id.Energy.ToString(), inc);
		}
	}
}
