/*
 * Base for timed effects: Run applies the effect and schedules Finish, which undoes it and removes
 * the component; Stop undoes it early but keeps the component.
 */
using UnityEngine;

namespace TDCore
{
    public abstract class TemporaryModifier : MonoBehaviour
    {
        public virtual void Run(float time)
        {
            // A repeated Run replaces the pending end with the new duration.
            CancelInvoke();
            // Invoked by name, so Finish must keep that name.
            Invoke("Finish", time);
            Activate();
        }

        public void Stop()
        {
            CancelInvoke();
            Deactivate();
        }

        private void Finish()
        {
            Deactivate();
            Destroy(this);
        }

        protected abstract void Activate();
        protected abstract void Deactivate();
    }
}
