// The debug scene (job 27): `dotnet run --project host Debug` starts the test level of DebugBattleInitEditor's fields without
// the map: the scene holds the managers (as the Map does), and DebugBattleInitEditor instantiates its initPrefab, the Battle
// (the Battle scene's objects as one prefab), whose scene manager loads the level. Its camera shows the debug gizmos; the
// Debug button opens the panel with the all-towers fire toggle (DebugAllTowers, over the towers built by then) and the +5000
// resources button (DebugResourcesManager) with the Soft and Energy indicators.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterDebug()
        {
            Add("Debug", DebugScene);
        }

        static void DebugScene()
        {
            var camera = Go("Main Camera", new Vector3(0, 20, -10));
            camera.tag = "MainCamera";
            camera.transform.rotation = Quaternion.Euler(60, 0, 0);
            camera.Add<Camera>();
            camera.Add<DebugForward>();
            camera.Add<DebugFrustumPlanes>();
            Managers();

            var canvas = Go("DebugCanvas", null, true).Add<Canvas>().transform;
            var panel = Go("DebugPanel", canvas, true);
            var towers = panel.Add<DebugAllTowers>();
            var resources = panel.Add<DebugResourcesManager>();
            var fire = Go("AllTowersFire", panel.transform, true).Add<Image>().gameObject.Add<Toggle>();
            fire.onValueChanged.AddPersistentListener(towers, "ToggleFire");
            Button("AddResources", panel.transform).onClick.AddPersistentListener(resources, "AddAllResources5k");
            Indicator("Soft", panel.transform);
            Indicator("Energy", panel.transform);
            panel.SetActive(false);
            Button("DebugButton", canvas).onClick.AddPersistentListener(panel, "SetActive", "True");

            Go("DebugBattleInitEditor").Add<DebugBattleInitEditor>(d =>
            {
                d.testLevelEnabled = true;
                d.level = 1;
                d.difficulty = 0;
                d.initPrefabs.Add(s_Battle ?? (s_Battle = PrefabOf("Battle", Battle)));
            });
        }

        static GameObject s_Battle;

        /// <summary>A scene's objects as one prefab: what the scene-building action makes, under one root.</summary>
        static GameObject PrefabOf(string name, Action build)
        {
            var scene = new SceneData { name = name };
            var (prevScene, prevAsset) = (Engine.s_LoadingScene, Engine.s_BuildingAsset);
            Engine.s_LoadingScene = scene;
            Engine.s_BuildingAsset = false;
            try { build(); }
            finally { Engine.s_LoadingScene = prevScene; Engine.s_BuildingAsset = prevAsset; }
            return Prefab(name, root =>
            {
                foreach (var r in scene.roots.ToList())
                {
                    foreach (var go in Engine.Subtree(r.gameObject)) go.m_IsAsset = true;
                    r.SetParent(root.transform, false);
                }
            });
        }
    }
}
