/*
 * A UnityEvent that carries a Transform, serializable so it can be wired in the Inspector.
 */
using System;

namespace TDCore
{
    [Serializable]
    public class TransformEvent : UnityEngine.Events.UnityEvent<UnityEngine.Transform> { }
}
