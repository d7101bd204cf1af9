/*
 * Serializable UnityEvent that passes the IBoost an event concerns.
 */
using System;
using UnityEngine.Events;

namespace TDCore
{
    [Serializable] public class UnityEventBoost : UnityEvent<IBoost> { }
}
