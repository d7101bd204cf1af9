/*
 * Listens to the sibling Health component's change event and, when the unit goes from alive to
 * dead, pays the reward price through the battle resource manager to the team derived from this
 * object's tag.
 */
using UnityEngine;

namespace TDCore {
    [RequireComponent(typeof(Health))]
    public class RewardOnDeath : MonoBehaviour {
        public GameResource.Price reward;
        bool isAlive = true;

        protected virtual void Awake() {
           Health health = GetComponent<Health>();
            // listen events
            health.onHealthChange.AddListener(OnHealthChanged);
        }

        void OnHealthChanged(float delta, Health health, Health.ChangeCause cause) {
            // Only alive-state changes pass, so more damage while dead pays nothing; a revival
            // resets the flag, letting a later death pay again.
            if (isAlive == health.IsAlive) {
                return;
            }

            isAlive = health.IsAlive;

            if (!isAlive) {
                Reward();
            }
        }

        void Reward() {
            // With no manager instance, the reward is skipped.
            if (BattleResourcesManager.Instance) {
                var killerTeam = (BattleManager.TeamId) tag; 
                killerTeam.Next(); // Credit reward for killing the enemy , not yourself.
                BattleResourcesManager.Instance.Reward(reward, killerTeam);
            }
        }
    }

}
