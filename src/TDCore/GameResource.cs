/*
 * One stock of a currency or item: its id, its amount and the range the amount may reach. The
 * amount is capped at range.max; it is not floored, so paying past the balance goes negative (see
 * BattleResourcesManager.Pay). Saved with Json.NET as {id, range, amount}. Id names the resources
 * the game knows; Price is an amount of one resource (a cost or a reward).
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace TDCore
{
    [Serializable]
    public class GameResource
    {
        public enum Id { Build, Soft, Energy, Heart, Real, Advertisement }

        [Serializable]
        public struct Price
        {
            public string id;
            public int amount;

            public Price(string id, int amount)
            {
                this.id = id;
                this.amount = amount;
            }
        }

        [Serializable]
        public struct IntRange
        {
            public int min;
            public int max;

            public IntRange(int min, int max)
            {
                this.min = min;
                this.max = max;
            }
        }

        public string id;
        public IntRange range;
        [SerializeField, JsonProperty("amount")] private int amount;

        [JsonConstructor]
        private GameResource()
        {
            range = new IntRange(0, int.MaxValue);
        }

        public GameResource(string id, int amount, int max)
        {
            this.id = id;
            range = new IntRange(0, max);
            Amount = amount;
        }

        [JsonIgnore]
        public int Amount
        {
            get { return amount; }
            set { amount = Math.Min(value, range.max); }
        }
    }
}
