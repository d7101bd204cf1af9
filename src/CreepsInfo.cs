/*
 * Asset holding the creep list, plus a name lookup that is built from the list when the asset is
 * enabled.
 */
using System.Collections.Generic;
using TDCore;
using UnityEngine;

[CreateAssetMenu(fileName = "CreepsInfo", menuName = "TDCore/CreepsInfo")]
public partial class CreepsInfo : ScriptableObject
{
    [System.Serializable]
    public partial class Creep
    {
        public string Name => prefab ? prefab.name : "null";
    }

    private readonly Dictionary<string, Creep> namedCreeps = new Dictionary<string, Creep>();

    [AlwaysFoldout] public List<Creep> creeps;

    public Creep this[string name] => namedCreeps.TryGetValue(name, out var creep) ? creep : null;

    public bool Contains(string name)
    {
        return namedCreeps.ContainsKey(name);
    }

    private void OnEnable()
    {
        foreach (var creep in creeps)
        {
            // Keys are prefab names. For a duplicate name the later entry wins, and entries
            // without a prefab share the key "null".
            namedCreeps[creep.Name] = creep;
        }
    }
}
