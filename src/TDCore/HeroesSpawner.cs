/*
 * Spawns every team's hero on the server once the battle initializes. Awake registers the single
 * shared instance and hooks SpawnHeroes to the battle's initialization, and SpawnHeroes asks each
 * player controller to spawn. SpawnHero then builds the hero prefab with its levelled abilities at
 * the team's spawn point, hands the unit to BattleManager and finally returns it to the owning
 * player controller.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace TDCore
{
    public partial class HeroesSpawner : NetworkBehaviour
    {
        [Tag, Header("Spawn points must be placed in Team-tagged parent")]
        public string spawnPointsTag = "HeroSpawnPoint";

        private class UnityEventHeroesSpawner : UnityEvent<HeroesSpawner> { }

        /// <summary>
        /// Fires with the new value on every assignment to Instance, including null when the active
        /// spawner is destroyed.
        /// </summary>
        public static UnityEvent<HeroesSpawner> OnInstanceChanged = new UnityEventHeroesSpawner();

        private static HeroesSpawner _instance = null;

        public static HeroesSpawner Instance
        {
            get { return _instance; }
            set { OnInstanceChanged.Invoke(_instance = value); }
        }

        public HeroesSpawner()
        {
            // Created in the constructor so the event exists before any Unity callback runs.
            OnHeroSpawned = new UnityEventGameObject();
        }

        private void Awake()
        {
            Instance = this;

            BattleManager.SafeSubscribe(battle => battle.OnInitialized, SpawnHeroes);
        }

        private void OnDestroy()
        {
            // Clears the shared instance only if it still points here, so a newer spawner that
            // replaced it is left alone.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        [ServerCallback]
        public void SpawnHeroes()
        {
            if (!NetworkServer.active)
                return;

            foreach (var player in PlayerController.Instances.Values)
            {
                player.HeroSpawn();
            }
        }

        [Server]
        public void SpawnHero(int heroIndex, HeroesProgressManager.HeroProgress heroProgress, BattleManager.TeamId team)
        {
            if (!NetworkServer.active)
            {
                Debug.LogWarning("[Server] function 'System.Void TDCore.HeroesSpawner::SpawnHero(System.Int32,TDCore.HeroesProgressManager/HeroProgress,TDCore.BattleManager/TeamId)' called on client");
                return;
            }

            var info = NullableSingleton<Infos>.Instance.heroesInfo.heroes[heroIndex];
            if (info.prefab == null)
                return;

            var spawn = GetSpawnPlace(team);
            var newCharacter = Instantiate(info.prefab, spawn.position, spawn.rotation);
            // Instantiate names the copy "<prefab>(Clone)"; the word Clone is replaced by the
            // team's string form, so the name shows the owning team.
            newCharacter.name = newCharacter.name.Replace("Clone", (string)team);

            foreach (var ability in info.abilities)
            {
                // Abilities become children of the hero with their local transform kept, and each
                // is initialized with the level stored under its name in the hero's progress.
                var copy = Instantiate(ability, newCharacter.transform, false);
                copy.Init(heroProgress.GetAbilityLevel(ability.name), newCharacter);
            }

            BattleManager.Instance.ProcessUnitSpawn(newCharacter, team, true);

            PlayerController player;
            if (PlayerController.Instances.TryGetValue(team, out player))
                player.HeroSpawnFinalize(newCharacter);
        }

        /// <summary>
        /// Returns the first object tagged spawnPointsTag whose parent's tag equals the team name;
        /// if none matches, the spawner's own transform is the fallback.
        /// </summary>
        private Transform GetSpawnPlace(BattleManager.TeamId team)
        {
            foreach (var place in GameObject.FindGameObjectsWithTag(spawnPointsTag))
            {
                var parent = place.transform.parent;
                if (parent && parent.tag == team.Name)
                    return place.transform;
            }
            return transform;
        }
    }
}
