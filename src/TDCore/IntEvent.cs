/*
 * A UnityEvent that carries an int, serializable so it can be wired in the Inspector.
 */
using System;

namespace TDCore
{
    [Serializable]
    public class IntEvent : UnityEngine.Events.UnityEvent<int> { }
}
