/*
 * Carries the spawner's sight layers and damage to a spawned unit (rocket, mine, turret shot):
 * each SyncVar's hook applies its value to the unit's Sight and Damage.
 */
using UnityEngine.Networking;

namespace TDCore
{
    public class SpawnedNetworkWrapper : NetworkBehaviour
    {
        [SyncVar(hook = "SetSightLayers")] public int sightLayers;
        [SyncVar(hook = "SetDamageValue")] public float damageValue;

        Sight sight;
        Damage damage;

        protected virtual void Awake()
        {
            sight = GetComponentInChildren<Sight>();
            damage = GetComponentInChildren<Damage>();
        }

        // Weaver-named SyncVar setters: set the value and, on the host's client, run the hook.
        public int NetworksightLayers { get { return sightLayers; } set { SetSightLayers(value); } }
        public float NetworkdamageValue { get { return damageValue; } set { SetDamageValue(value); } }

        private void SetSightLayers(int value)
        {
            sightLayers = value;
            if (sight) sight.layers = value;
        }

        private void SetDamageValue(float value)
        {
            damageValue = value;
            if (damage) damage.damage = value;
        }
    }
}
