/*
 * Keeps a per-team registry of active abilities, looked up by ability name, and runs them on the
 * server. Awake publishes the component as the static Instance and raises OnInstanceChanged;
 * DoOnInstanced lets callers act as soon as an instance exists. Add files an ability under its
 * owner's team and notifies that team's player controller. Execute later finds the ability by team
 * and name and runs it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace TDCore {
    public class ActiveAbilitiesManager: NetworkBehaviour {
        class UnityEventActiveAbilitiesManager : UnityEvent<ActiveAbilitiesManager> { }

        static ActiveAbilitiesManager _instance = null;
        public static ActiveAbilitiesManager Instance {
            get => _instance;
            // Stores the value and raises OnInstanceChanged with it in a single expression.
            private set => OnInstanceChanged.Invoke(_instance = value);
        }

        public readonly Dictionary<BattleManager.TeamId, Dictionary<string, AbilityActive>> teamAbilities
            = new Dictionary<BattleManager.TeamId, Dictionary<string, AbilityActive>>();

        public UnityEvent<string> OnAdded = new UnityEventString();

        /// <summary>
        /// Changes if instance destroyed or created.
        /// </summary>
        public static readonly UnityEvent<ActiveAbilitiesManager> OnInstanceChanged
            = new UnityEventActiveAbilitiesManager();

        /// <summary>
        /// Calls action() on instance has been accociated with or subscribed to (handling asynchronous initialization).
        /// </summary>
        public static void DoOnInstanced(Action<ActiveAbilitiesManager> action) {
            UnityAction<ActiveAbilitiesManager> callbackAssigner = null;
            // When an instance exists, the callback unsubscribes before running the action, so the
            // action runs once. Otherwise it subscribes itself and waits for a later change that
            // carries a live instance.
            callbackAssigner = instance => {
                if (instance) {
                    OnInstanceChanged.RemoveListener(callbackAssigner);
                    if (action != null) action(instance);
                } else {
                    OnInstanceChanged.AddListener(callbackAssigner);
                }
            };
            callbackAssigner(Instance);
        }

        #region Unity events

        void Awake() => Instance = this;

        #endregion

        public void Add(AbilityActive ability) {
            var teamId = (BattleManager.TeamId)ability.Owner.tag;
            if (!teamAbilities.TryGetValue(teamId, out var abilities)) {
                abilities = teamAbilities[teamId] = new Dictionary<string, AbilityActive>();
            }
            // The inner dictionary is created on a team's first ability; a second ability with the
            // same name replaces the first.
            abilities[ability.name] = ability;
            if (PlayerController.Instances.TryGetValue(teamId, out var player)) {
                player.AbilityAdd(ability.name);
            }
        }

        /// <summary>
        /// UNet's Server attribute keeps this body from running on clients. An unknown team or
        /// ability name does nothing.
        /// </summary>
        [Server]
        public void Execute(BattleManager.TeamId team, string abilityName) {
            if (teamAbilities.TryGetValue(team, out var abilities) &&
                abilities.TryGetValue(abilityName, out var ability)
            ) {
                ability.Execute();
            }
        }
    }
}
