// The build's scene list: each scene made in code, holding what its scene file would hold.
using System;
using TDCore;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Add appends to a list, so scenes register in call order: "Map" first, then whatever the
        /// battle, meta, PvP and rest areas add. A partial method that no file implements compiles
        /// to nothing, so its call here is dropped.
        /// </summary>
        public static void Register()
        {
            Add("Map", Map);
            RegisterBattle();
            RegisterMeta();
            RegisterPvp();
            RegisterRest();
        }

        // Each area adds its scenes and its part of the Map in its own file.
        static partial void RegisterBattle();
        static partial void RegisterMeta();
        static partial void RegisterPvp();
        static partial void RegisterRest();
        static partial void MapLevels(Transform canvas);
        static partial void MapMeta(Transform canvas);
        static partial void MapOnline(Transform canvas);
        static partial void MapPvp(Transform canvas);

        /// <summary>
        /// Appends the name and its build action to UnityEngine.Scenes.s_Registered. Nothing here
        /// looks for an earlier entry with the same name, so a repeated name adds a second entry.
        /// </summary>
        internal static void Add(string name, Action build)
        {
            UnityEngine.Scenes.s_Registered.Add(new System.Collections.Generic.KeyValuePair<string, Action>(name, build));
        }

        /// <summary>The objects every menu and battle scene holds: camera, event system, canvas.</summary>
        internal static Transform Canvas(string cameraName = "Main Camera")
        {
            // Go and Add come from Host.Build through the static using. The camera sits at (0, 20,
            // -10), tilted 60 degrees down around x. It is tagged MainCamera so that Camera.main
            // finds it, which PointerSelector's raycasts rely on.
            var cam = Go(cameraName, new Vector3(0, 20, -10));
            cam.tag = "MainCamera";
            cam.transform.rotation = Quaternion.Euler(60, 0, 0);
            cam.Add<Camera>();
            Go("EventSystem").Add<EventSystem>();
            var canvas = Go("Canvas", null, true);
            canvas.Add<Canvas>();
            return canvas.transform;
        }

        /// <summary>
        /// Builds one object per shared manager. The lambdas passed to Add set the fields each
        /// component needs, such as the price of 100 Soft stored in thousandExpPrice and the data
        /// assets taken from Data.
        /// </summary>
        internal static void Managers()
        {
            Go("SaveManager").Add<SaveManager>();
            Go("ResourcesManager").Add<ResourcesManager>();
            Go("LevelsProgressManager").Add<LevelsProgressManager>();
            Go("HeroesProgressManager").Add<HeroesProgressManager>(h => h.thousandExpPrice = new GameResource.Price("Soft", 100));
            Go("TowersProgressManager").Add<TowersProgressManager>();
            Go("LocalTimersManager").Add<LocalTimersManager>();
            Go("GUIEvents").Add<GUIEvents>();
            Go("SceneLoader").Add<SceneLoader>();
            // The message boxes get a Canvas of their own on this object, and the same object's
            // transform is handed over as boxesPivot.
            var boxes = Go("UIMessageBoxManager", null, true);
            boxes.Add<Canvas>();
            boxes.Add<UIMessageBoxManager>(m => { m.prefab = Data.MessageBox; m.boxesPivot = boxes.transform; });
            Go("Infos").Add<Infos>(i =>
            {
                i.levelsInfo = Data.Levels;
                i.heroesInfo = Data.Heroes;
                i.abilitiesInfo = Data.Abilities;
                i.towersInfo = Data.Towers;
            });
            Go("AudioController").Add<AudioController>(a =>
            {
                a.audioInfoAsset = Data.Audio;
                a.Set("audioSourcePrefab", Data.AudioSourcePrefab);
                a.Set("audioMixer", Data.Mixer);
                a.Set("audioSnapshots", Data.Snapshots);
            });
            // DisplayInitializer applies never-sleep and a 60 fps target in its Awake, then
            // destroys its own object in Start.
            Go("DisplayInitializer").Add<DisplayInitializer>(d =>
            {
                d.sleepMode = DisplayInitializer.SleepMode.Never;
                d.framerate = DisplayInitializer.FrameratePolitics.FPS_60;
            });
        }

        /// <summary>
        /// For "Soft" this makes a SoftIndicator object under parent, with id "Soft" and the text
        /// built by Label as its valueText.
        /// </summary>
        internal static void Indicator(string id, Transform parent)
        {
            var go = Go(id + "Indicator", parent, true);
            var label = Label(id, go.transform);
            go.Add<UIResourceIndicator>(i => { i.id = id; i.valueText = label; });
        }

        /// <summary>
        /// Canvas runs first, so the camera, event system and canvas exist before the managers. The
        /// area hooks all receive that same canvas; the top bar holds the Soft and Energy
        /// indicators.
        /// </summary>
        static void Map()
        {
            var canvas = Canvas();
            Managers();
            canvas.gameObject.Add<AnyButtonSound>(s => s.soundDown = Data.ButtonClip);
            Go("Music").Add<Audible>(a => { a.audios = new[] { Data.MusicClip }; a.type = Audible.AudioType.Music; a.loop = true; });
            var top = Go("TopBar", canvas, true).transform;
            Indicator("Soft", top);
            Indicator("Energy", top);
            MapLevels(canvas);
            MapMeta(canvas);
            MapOnline(canvas);
            MapPvp(canvas);
        }
    }
}
