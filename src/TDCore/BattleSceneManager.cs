/*
 * Asks the SceneLoader to load the current level's scene on Awake, sets LevelReady once that scene
 * reports it has loaded, and loads the menu scene when the battle quits. Quitting goes through the
 * local player when one exists and otherwise straight to OnBattleQuit.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TDCore {

    public class BattleSceneManager : MonoBehaviour
    {
        [SceneAsset]
        public string menuScene;

        public readonly UnityEvent OnLevelReady = new UnityEvent();
        public readonly UnityEvent OnLevelQuit = new UnityEvent();

        private bool _levelReady;
        public bool LevelReady {
            get { return _levelReady; }
            set {
                // Each assignment fires one of the two events, even when the value is unchanged.
                if (_levelReady = value) OnLevelReady.Invoke();
                else OnLevelQuit.Invoke();
            }
        }

        public static BattleSceneManager Instance { get; private set; }

        private void Awake() {
            Instance = this;
            if (SceneLoader.Instance) {
                SceneLoader.Instance.OnSceneLoadEnd.AddListener(OnLevelSceneLoaded);
                SceneLoader.Instance.Load(BattleManager.currentLevel.SceneName, true, true);
            }
            // SafeSubscribe waits for a BattleManager instance if none exists yet, so this order
            // of Awake calls needs no care.
            BattleManager.SafeSubscribe((BattleManager battle) => battle.OnQuit, OnBattleQuit);
        }

        private void OnDestroy() {
            if (Instance == this) Instance = null;
            if (SceneLoader.Instance)
                SceneLoader.Instance.OnSceneLoadEnd.RemoveListener(OnLevelSceneLoaded);
        }

        private void OnLevelSceneLoaded(string sceneName) {
            // Loads of any other scene are ignored.
            if (sceneName == BattleManager.currentLevel.SceneName)
                LevelReady = true;
        }

        public void QuitToMenu() {
            if (PlayerController.LocalInstance)
                PlayerController.LocalInstance.BattleQuit();
            else
                OnBattleQuit();
        }

        private void OnBattleQuit() {
            // The finally still loads the menu if an OnLevelQuit listener throws.
            try { LevelReady = false; }
            finally {
                if (SceneLoader.Instance)
                    SceneLoader.Instance.Load(menuScene, false, true);
            }
        }
    }
}
