/*
 * The player object spawned per connection. On the server it asks the battle for a team, which
 * comes back through RpcAssignTeam and registers the player in Instances (and as LocalInstance on
 * its own client). Its commands run the server-side battle code; its owner calls run on the
 * player's own client only (in host mode both are plain calls guarded as UNET would route them).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace TDCore
{
    public class PlayerController : NetworkBehaviour
    {
        private class UnityEventPlayerController : UnityEvent<PlayerController> { }

        public static readonly Dictionary<BattleManager.TeamId, PlayerController> Instances = new Dictionary<BattleManager.TeamId, PlayerController>();
        /// <summary> Raised when a player gets its team (and so is in Instances). </summary>
        public static readonly UnityEvent<PlayerController> OnNewInstance = new UnityEventPlayerController();
        public static readonly UnityEvent<PlayerController> OnLocalInstanceChanged = new UnityEventPlayerController();

        private static PlayerController _localInstance;
        public static PlayerController LocalInstance
        {
            get { return _localInstance; }
            private set { OnLocalInstanceChanged.Invoke(_localInstance = value); }
        }

        public readonly UnityEventString OnUserNameChanged = new UnityEventString();

        [SyncVar(hook = "SetUserName")]
        private string _userName = string.Empty;

        /// <summary> Set by the owner's client (the signed-in user's name); the server keeps it for all. </summary>
        public string UserName
        {
            get { return _userName; }
            set { CallCmdSetUserName(value); }
        }

        public BattleManager.TeamId Team { get; private set; }

        private void SetUserName(string value)
        {
            _userName = value;
            OnUserNameChanged.Invoke(value);
        }

        /// <summary> Weaver's sender of CmdSetUserName: in host mode the command runs here. </summary>
        public void CallCmdSetUserName(string value)
        {
            CmdSetUserName(value);
        }

        [Command]
        private void CmdSetUserName(string value)
        {
            SetUserName(value);
        }

        private IEnumerator Start()
        {
            if (isLocalPlayer)
                UserName = Social.localUser.userName;

            if (!NetworkServer.active)
                yield break;
            if (!BattleManager.Instance)
                yield return new WaitWhile(() => !BattleManager.Instance);
            BattleManager.Instance.RequestTeam(gameObject);
        }

        private void OnDestroy()
        {
            PlayerController registered;
            if (Team != null && Instances.TryGetValue(Team, out registered) && registered == this)
                Instances.Remove(Team);
            if (_localInstance == this)
                _localInstance = null;
        }

        /// <summary> Weaver's sender of RpcAssignTeam: in host mode the Rpc runs here. </summary>
        public void CallRpcAssignTeam(BattleManager.TeamId team)
        {
            RpcAssignTeam(team);
        }

        [ClientRpc]
        private void RpcAssignTeam(BattleManager.TeamId team)
        {
            Team = team;
            Debug.LogFormat("Player {0} spawned as {1}", netId, team);
            Instances[team] = this;
            if (isLocalPlayer)
                LocalInstance = this;
            OnNewInstance.Invoke(this);
        }

        // --- Commands: run on the server ---

        [ServerCallback]
        public void WaveStartNext(float earlyRatio)
        {
            if (!NetworkServer.active) return;
            var story = StoryController.GetStory(Team);
            if (story) story.StartNextWave(earlyRatio);
        }

        [ServerCallback]
        public void HeroMove(GameObject hero, Vector3 point)
        {
            if (!NetworkServer.active || !hero) return;
            var move = hero.GetComponent<Move>();
            if (move) move.MoveTo(point);
        }

        [ServerCallback]
        public void AbilityExecute(string abilityName)
        {
            if (NetworkServer.active && ActiveAbilitiesManager.Instance)
                ActiveAbilitiesManager.Instance.Execute(Team, abilityName);
        }

        [ServerCallback]
        public void SpawnBoost(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            if (!NetworkServer.active || !prefab) return;
            var boost = Instantiate(prefab, position, rotation);
            if (BattleManager.Instance)
                BattleManager.Instance.ProcessUnitSpawn(boost, Team);
        }

        // --- Owner calls: run on this player's own client ---

        [ClientCallback]
        public void HeroSpawn()
        {
            if (!isLocalPlayer || !HeroesSpawner.Instance) return;
            int index = HeroesProgressManager.ChoosenHeroIndex;
            HeroesSpawner.Instance.SpawnHero(index, Singleton<HeroesProgressManager>.Instance.GetProgress(index), Team);
        }

        [ClientCallback]
        public void HeroSpawnFinalize(GameObject hero)
        {
            if (isLocalPlayer && HeroesSpawner.Instance)
                HeroesSpawner.Instance.OnHeroSpawned.Invoke(hero);
        }

        [ClientCallback]
        public void AbilityAdd(string abilityName)
        {
            if (isLocalPlayer && ActiveAbilitiesManager.Instance)
                ActiveAbilitiesManager.Instance.OnAdded.Invoke(abilityName);
        }

        [ClientCallback]
        public void WaveLauncherDestroy()
        {
            if (!isLocalPlayer) return;
            foreach (var launcher in FindObjectsOfType<WaveLauncher>())
                launcher.DestroyAnimated();
        }

        [ClientCallback]
        public void BattleOutcome(BattleManager.Outcome outcome, BattleManager.FinishReason finishReason)
        {
            Debug.LogFormat("Player {0} of {1}: {2}", netId, Team, outcome);
            if (isLocalPlayer && BattleManager.Instance)
                BattleManager.Instance.ClientOutcome(outcome, finishReason);
        }

        [ClientCallback]
        public void BattleQuit()
        {
            if (BattleManager.Instance)
                BattleManager.Instance.Quit(true);
        }
    }
}
