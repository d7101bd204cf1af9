/*
 * Saves every registered ISavable in one JSON file under persistentDataPath. The file is an object
 * that maps each SaveId to that savable's own serialized string. Load runs in Start: any savable
 * with no entry, or whose Deserialize returns false, is initialized from scratch, and then
 * OnLoadComplete fires. Savables therefore need to register before this Start runs, as the
 * managers do in Awake. When automatic is set, saving happens on focus loss, pause, quit and the
 * start of a scene load.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;
using UnityEngine.Events;

namespace TDCore
{
	public class SaveManager : Singleton<SaveManager>
	{
        [SerializeField]
		private Formatting jsonFormatting;

        [SerializeField]
        public bool automatic = true;

        public bool Loaded { get; private set; }

        public readonly UnityEvent OnLoadComplete = new UnityEvent();

        private string SaveFilePath { get { return Application.persistentDataPath + "/slot.save"; } }

		private Dictionary<string, ISavable> savables = new Dictionary<string, ISavable>();

		protected virtual void Start()
		{
			Load();

            if (Singleton<SceneLoader>.Instance)
                Singleton<SceneLoader>.Instance.OnSceneLoadStart.AddListener(OnSceneLoadStart);
		}

		void OnApplicationFocus(bool focused)
		{
            if (!automatic)
                return;

			if (!focused)
			{
				Save();
			}
		}

		void OnApplicationPause(bool paused)
		{
			// Pausing is treated like losing focus, so it saves.
			OnApplicationFocus(!paused);
		}

		protected override void OnApplicationQuit()
		{
			OnApplicationFocus(false);
		}

		void OnSceneLoadStart(string sceneName)
		{
            if (automatic)
			    Save();
		}

		#region Game-specific logic

		[ContextMenu("Save")]
		void Save()
		{
            var rawData = new Dictionary<string, string>();
            foreach (var kvp in savables)
            {
                // Each value is itself a JSON string, stored escaped inside the outer object.
                rawData.Add(kvp.Key, kvp.Value.Serialize());
            }
            File.WriteAllText(SaveFilePath, JsonConvert.SerializeObject(rawData, jsonFormatting), System.Text.Encoding.UTF8);
		}

		[ContextMenu("Load")]
		void Load()
		{
			Debug.Log("Loading data...");

            // With no file, rawDict stays empty and every savable is initialized.
            var rawData = File.Exists(SaveFilePath) ? File.ReadAllText(SaveFilePath, System.Text.Encoding.UTF8) : string.Empty;
            var rawDict = new Dictionary<string, string>();
            if(rawData.Length > 0)
            {
                try
                {
                    // A parse failure also leaves rawDict empty, resetting every savable to its
                    // initial state.
                    rawDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(rawData) ?? rawDict;
                }
                catch (JsonException e)
                {
                    Debug.LogError("Can't parse saved data: " + e);
                }
            }

            var success = true;
            foreach(var kvp in savables)
            {
                Debug.LogFormat("{0}: Loading...", kvp.Value.SaveId);
                string serialized = null;
                // The || short-circuits, so Deserialize is called only when an entry exists.
                if (!rawDict.TryGetValue(kvp.Key, out serialized) || !kvp.Value.Deserialize(serialized))
                {
                    kvp.Value.Initialize();
                    success = false;
                    Debug.LogFormat("{0}: Initializing. Cannot load data: {1}", kvp.Value.SaveId, serialized ?? "null");
                }
                else
                {
                    Debug.LogFormat("{0}: Loaded successfully ", kvp.Value.SaveId);
                }
            }

            if (!success)
                Debug.LogFormat("Problems With loading of save data: {0}", rawData);

			// Fires before Loaded is set, so a listener reading Loaded during the event still sees
			// false.
			if (OnLoadComplete != null)
				OnLoadComplete.Invoke();

			Loaded = true;
		}



		[ContextMenu("Clear")]
		public void Clear()
		{
            // Removes only the file; in-memory state stays, and the next automatic save writes it
            // again.
            File.Delete(SaveFilePath);
		}
		#endregion

		#region Manage savable objects

		/// <summary>
		/// A duplicate SaveId is rejected with false, and the first registrant is kept.
		/// </summary>
		public bool Add(ISavable savable)
		{
			foreach (var entry in savables)
			{
				if (savable.SaveId == entry.Value.SaveId)
				{
					return false;
				}
			}
			savables.Add(savable.SaveId, savable);
			return true;
        }

        public bool Remove(ISavable savable)
        {
            ISavable registered;
            // Succeeds only when the exact same instance is registered, so a second object with
            // the same SaveId cannot unregister the first.
            return savables.TryGetValue(savable.SaveId, out registered) && registered == savable && savables.Remove(savable.SaveId);
        }

        #endregion
        
    }
}
