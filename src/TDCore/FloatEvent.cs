/*
 * A UnityEvent that carries a float, serializable so listeners can be assigned in the Inspector.
 */
using System;

namespace TDCore
{
    [Serializable]
    public class FloatEvent : UnityEngine.Events.UnityEvent<float> { }
}
