// Stand-in for Unity's UnityEngine.Animator (with AnimatorControllerParameter, RuntimeAnimatorController): a plain holder that stores parameter values and the state last played; no animation runs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    [Serializable]
    public class AnimatorControllerParameter
    {
        public string name = "";
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
        public int nameHash { get { return Animator.StringToHash(name); } }
    }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        /// <summary>Parameters the controller declares (the host may add them); values set under other names are kept too.</summary>
        [SerializeField] internal List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
        [NonSerialized] readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();
        [NonSerialized] readonly Dictionary<int, AnimatorControllerParameterType> m_Types = new Dictionary<int, AnimatorControllerParameterType>();
        public float speed = 1f;
        /// <summary>The state most recently passed to Play / CrossFade.</summary>
        internal string playingState { get; private set; }

        /// <summary>
        /// Ids come from Shader.PropertyToID here, so they equal shader property ids; Unity's
        /// StringToHash computes its own hash of the name.
        /// </summary>
        public static int StringToHash(string name) { return Shader.PropertyToID(name); }

        internal void AddParameter(string name, AnimatorControllerParameterType type) { m_Parameters.Add(new AnimatorControllerParameter { name = name, type = type }); }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = m_Parameters.ToList();
                foreach (var kv in m_Types)
                    if (!list.Any(p => p.nameHash == kv.Key)) list.Add(new AnimatorControllerParameter { name = Shader.NameOf(kv.Key) ?? kv.Key.ToString(), type = kv.Value });
                return list.ToArray();
            }
        }
        public int parameterCount { get { return parameters.Length; } }

        void Set(int id, object value, AnimatorControllerParameterType type) { m_Values[id] = value; m_Types[id] = type; }
        T Get<T>(int id, Func<AnimatorControllerParameter, T> fallback)
        {
            // A stored value of another type is converted, so a float read by GetBool gives true
            // when non-zero, where Unity warns of a type mismatch.
            if (m_Values.TryGetValue(id, out var v)) return (T)Convert.ChangeType(v, typeof(T));
            var p = m_Parameters.FirstOrDefault(x => x.nameHash == id);
            return p != null ? fallback(p) : default(T);
        }

        public void SetBool(int id, bool value) { Set(id, value, AnimatorControllerParameterType.Bool); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public bool GetBool(int id) { return Get(id, p => p.defaultBool); }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public void SetFloat(int id, float value) { Set(id, value, AnimatorControllerParameterType.Float); }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public float GetFloat(int id) { return Get(id, p => p.defaultFloat); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public void SetInteger(int id, int value) { Set(id, value, AnimatorControllerParameterType.Int); }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public int GetInteger(int id) { return Get(id, p => p.defaultInt); }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        /// <summary>A trigger stays set (GetBool true) until ResetTrigger: there is no state machine to consume it.</summary>
        public void SetTrigger(int id) { Set(id, true, AnimatorControllerParameterType.Trigger); }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { Set(id, false, AnimatorControllerParameterType.Trigger); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }

        /// <summary>
        /// Layer and normalizedTime are ignored and the name is only recorded, whereas Unity moves
        /// that layer into the state.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { playingState = stateName; }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { playingState = Shader.NameOf(stateNameHash); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1) { playingState = stateName; }
    }
}
