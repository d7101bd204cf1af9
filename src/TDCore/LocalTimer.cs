/*
 * Keeps a countdown on the wall clock: it stores a start time and a duration in seconds, and works
 * out elapsed and remaining time from DateTime.Now. Because of this, the time left stays right
 * across a save and reload. Iterate is meant to be polled. It raises onChanged on each call until
 * the timer ends, and raises onExpired once, on the call that sees the end.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace TDCore
{
	public class UnityEventLocalTimer : UnityEvent<LocalTimer> { }

    [Serializable]
	public class LocalTimer
	{
		public string id;
        public float duration;
        public DateTime startTime;

        /// <summary>
        /// A latch set by Iterate so expiry fires only once, apart from the computed isExpired.
        /// </summary>
        public bool _isExpired;

        [NonSerialized]
        public UnityEventLocalTimer onChanged = new UnityEventLocalTimer();
        [NonSerialized]
        public UnityEvent onExpired = new UnityEvent();

		public LocalTimer(string id, float duration)
		{
			this.id = id;
			this.duration = duration;

            startTime = DateTime.Now;
		}

        public float timeGone
        {
            get { return (float)(DateTime.Now - startTime).TotalSeconds; }
        }
		/// <summary>
		/// Clamped at zero, so isExpired is true from the end time on.
		/// </summary>
		public float timeleft
		{
			get { return Mathf.Max(0, duration - timeGone); }
		}

		public bool isExpired { get { return timeleft <= 0; } }

        public void Iterate()
        {
            if(!_isExpired)
            {
                if (timeleft <= 0)
                {
                    _isExpired = true;

                    // onChanged fires before onExpired on the final tick, so listeners see zero
                    // remaining first.
                    if (onChanged != null)
                        onChanged.Invoke(this);

                    if (onExpired != null)
                        onExpired.Invoke();
                }
                else
                {
                    if (onChanged != null)
                        onChanged.Invoke(this);
                }
            }
        }

		public string ToString(string format)
		{
			// Adding the remaining time to DateTime.MinValue allows time formats such as "mm:ss".
			return (DateTime.MinValue + TimeSpan.FromSeconds(timeleft)).ToString(format);
		}
	}
}
