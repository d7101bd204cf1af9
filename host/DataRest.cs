// [Rest]'s effects on the battle's prefabs (job 25): the creep's dust and death burst, the towers' shot and glow flashes,
// a unit's selection.
using TDCore;
using UnityEngine;
using static Host.Build;

namespace Host
{
    public static partial class Data
    {
        /// <summary>
        /// A creep's dust: stops while the creep stands (a fight), and on the creep's death is left behind and removed.
        /// </summary>
        static void Dust(GameObject unit)
        {
            var dust = Go("Dust", unit.transform);
            dust.Add<ParticleSystem>();
            dust.Add<DisableParticleOnStay>(d => d.target = unit.transform);
            dust.Add<ExludeFromParentOnDeath>(e => e.destroyDelay = 1f);
        }

        static GameObject s_CreepDeath;
        /// <summary>
        /// Where a creep dies: a burst on the ground (whatever the height of the creep) with its reward coin rising, removed after a second.
        /// A property, as the creep that uses it may be made first (the order of a partial class's parts is not fixed).
        /// </summary>
        static GameObject CreepDeath => s_CreepDeath ?? (s_CreepDeath = Prefab("CreepDeath", go =>
        {
            go.Add<SetWorldPositionOnAwake>(s => { s.effectY = true; s.newPosition = new Vector3(0, 0.05f, 0); });
            go.Add<ParticleSystem>(p => { var main = p.main; main.loop = false; });
            go.Add<ParticlesDuration>().Set("_duration", 0.5f);
            go.Add<DelayedRemove>(d => d.seconds = 1f);
            Go("Coin", go.transform).Add<AutoMoveTo>(m =>
            {
                m.curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
                m.duration = 0.8f;
                m.targetPoint = new Vector3(0, 2, 0);
            });
        }));

        static UISelectable s_Selection;
        /// <summary>A unit's selection, spawned on it by AutoSpawnUISelectabe: its ring shows while the unit is tapped.</summary>
        static UISelectable Selection => s_Selection ?? (s_Selection = Prefab("Selection", go =>
        {
            var ring = Go("Ring", go.transform);
            ring.SetActive(false);
            go.Add<UISelectable>(s => s.tapMarkers = new[] { ring });
        }).GetComponent<UISelectable>());

        /// <summary>
        /// A tower's shot or glow views (shown on each shot or while attacking): their particles last the attack period
        /// and start again each time the view is shown.
        /// </summary>
        static GameObject[] Flashes(GameObject[] views)
        {
            foreach (var view in views)
            {
                view.Add<ParticlesDuration>();
                view.Add<ParticlesRestartOnEnable>();
            }
            return views;
        }
    }
}
