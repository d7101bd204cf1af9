/*
 * Passive abilities hook into the owner's health: after base initialization, OnHealthChanged
 * (empty by default) is subscribed for subclasses to override.
 */
using UnityEngine;

namespace TDCore
{
    public abstract class AbilityPassive : AbilityBase
    {
        protected Health ownerHealth;

        public override void Init(int level, GameObject owner)
        {
            base.Init(level, owner);
            if (Owner == null)
            {
                return;
            }

            ownerHealth = Owner.GetComponent<Health>();
            // An owner without a Health component gets no subscription, so OnHealthChanged never
            // fires.
            if (ownerHealth)
            {
                ownerHealth.onHealthChange.AddListener(OnHealthChanged);
            }
        }

        protected virtual void OnHealthChanged(float delta, Health current, Health.ChangeCause cause)
        {
        }
    }
}
