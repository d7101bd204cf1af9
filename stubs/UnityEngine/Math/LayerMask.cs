// Stand-in for Unity's UnityEngine.LayerMask: a 32-bit layer mask plus the project's layer-name table (built-ins fixed, user layers registered at run time).
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable, JsonObject(MemberSerialization.Fields)]
    public struct LayerMask
    {
        public int value;
        // Built-in layers as in every Unity project; "ReflectionOnly" (asked for by the water demo) is fixed at 30;
        // other user layers (8..29, then 31) are named by Register in the order the host asks.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "ReflectionOnly", "" };
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string name)
        {
            if (!string.IsNullOrEmpty(name)) for (int i = 0; i < 32; i++) if (names[i] == name) return i;
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l != -1) mask |= 1 << l; }
            return mask;
        }
        // Gives the layer a name: returns its index if known, else the first free user layer (8..31), -1 when none is left.
        internal static int Register(string name)
        {
            int l = NameToLayer(name);
            if (l != -1) return l;
            for (int i = 8; i < 32; i++) if (names[i] == "") { names[i] = name; return i; }
            return -1;
        }
        public override string ToString() => value.ToString();
    }
}
