/*
 * Stores integer amounts keyed by string id as GameResource objects and saves them as JSON. Every
 * change goes through SetResource, which raises OnResourceChanged only when the amount differs.
 * Pay checks affordability before subtracting, and Reward adds without any check. Reading an
 * unknown id creates it at zero, so that id is stored and saved from then on.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using UnityEngine.Events;

namespace TDCore
{
    public class ResourcesManager : Singleton<ResourcesManager>, ISavable
    {
        private class UnityEventResource : UnityEvent<GameResource> { }
        public readonly UnityEvent<GameResource> OnResourceChanged = new UnityEventResource();

        public int initialSoft = 00;
       
        public int initialEnergy = 100;
        public int initialBoostCount = 1;

        protected Dictionary<string, GameResource> _resources = new Dictionary<string, GameResource>();

        public IEnumerable<GameResource> Resources { get { return _resources.Values; } }

		protected override void Awake()
		{
            base.Awake();

            if (Singleton<SaveManager>.Instance == null)
                return;

            Singleton<SaveManager>.Instance.Add(this);
        }
		public GameResource GetResource(string id)
		{
            GameResource value;
            if (!_resources.TryGetValue(id, out value))
            {
                // Any id read here becomes a stored entry, and later appears in the save and in
                // Resources.
                _resources.Add(id, value = new GameResource(id, 0, int.MaxValue));
            }

            return value;
		}

		public int SetResource(string id, int amount)
		{
			var resource = GetResource(id);

			if (resource.Amount != amount)
			{
                resource.Amount = amount;
                OnResourceChanged.Invoke(resource);
			}

            // Returns Amount read back from the resource, not the argument.
            return resource.Amount;
		}

		public int AddResource(string id, int addition)
		{
            // A zero addition skips the event but still creates the entry through GetAmount.
            if (addition == 0)
                return GetAmount(id);
            return SetResource(id, GetAmount(id) + addition);
		}

		#region Gameplay logic

		public bool CanPay(GameResource.Price price)
		{
			var amount = GetAmount(price.id);
			return amount >= price.amount;
		}

		public bool CanPay(GameResource.Price[] cost)
		{
            foreach(var price in cost)
            {
                if (!CanPay(price))
                    return false;
            }

            return true;
		}

		public bool Pay(GameResource.Price price)
		{
			if (!CanPay(price))
				return false;

			AddResource(price.id, -price.amount);
			return true;
		}

        public bool Pay(GameResource.Price[] cost)
        {
            // All-or-nothing: the whole list is checked before anything is subtracted.
            if (!CanPay(cost))
                return false;

            foreach (var price in cost)
            {
                AddResource(price.id, -price.amount);
            }

            return true;
        }

		public void Reward(GameResource.Price price)
		{
			AddResource(price.id, price.amount);
		}

        public void Reward(GameResource.Price[] cost)
        {
            foreach (var price in cost)
            {
                AddResource(price.id, price.amount);
            }
        }

        public int GetAmount(string id)
		{
			var resource = GetResource(id);
            return resource.Amount;
		}

        #endregion

        #region ISavable
        public string SaveId { get { return "Resources"; } }

		public string Serialize()
		{
            return JsonConvert.SerializeObject(_resources);
		}

		public bool Deserialize(string serialized)
		{
			try
			{
                // A null result is replaced with an empty dictionary, which then fails the count
                // check so SaveManager calls Initialize.
                _resources = JsonConvert.DeserializeObject<Dictionary<string, GameResource>>(serialized) ?? new Dictionary<string, GameResource>();
                if (_resources.Count == 0)
                    return false;

                // Raised for each loaded resource so that views update after a load.
                foreach (var resource in _resources.Values)
                    OnResourceChanged.Invoke(resource);
                return true;
			}
			catch (Exception e)
			{
				Debug.LogError("Can't deserialize: " + e);
			}
			return false;
		}

		/// <summary>
		/// Adds the starting amounts through AddResource, so they add onto any existing values.
		/// Every GameBoosts enum name becomes a resource id holding initialBoostCount.
		/// </summary>
		public void Initialize()
		{
            AddResource(GameResource.Id.Soft.ToString(), initialSoft);
            AddResource(GameResource.Id.Energy.ToString(), initialEnergy);
            foreach (var boostName in Enum.GetNames(typeof(GameBoosts)))
            {
                AddResource(boostName, initialBoostCount);
            }
		}

        public List<string> GetResourcesIDs()
        {
            // Returns a copy, so callers may modify it freely.
            return new List<string>(_resources.Keys);
        }
        #endregion
    }
}
