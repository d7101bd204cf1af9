// The battle's boosts: the BoostsManager with the boost prefabs, its event log, and a HUD button per boost
// (wired to BoostsManager.Init as in the inspector) showing the boost's stock.
using System.Collections.Generic;
using TDCore;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        static partial void BattleBoosts(Transform canvas, Transform hud)
        {
            var manager = Go("BoostsManager").Add<BoostsManager>(m => m.dontDestroyOnLoad = false)
                .Set("_boostsPrefabs", new List<GameObject>(Data.Boosts));
            Go("DebugBoostsManager").Add<DebugBoostsManager>();

            var buttons = Go("Boosts", hud, true).transform;
            foreach (var id in System.Enum.GetNames(typeof(GameBoosts)))
            {
                var button = Button("Boost" + id, buttons);
                button.onClick.AddPersistentListener(manager, "Init", id);
                var label = Label(id, button.transform);
                button.gameObject.Add<UIResourceIndicator>(i => { i.id = id; i.valueText = label; });
            }
        }
    }
}
