/*
 * Multiplies the unit's Move speed by ratio while active and divides it back afterwards: speed 4
 * with ratio 0.5 runs at 2, then returns to 4.
 */
using UnityEngine;

namespace TDCore
{
    public class TemporaryMoveSpeed : TemporaryModifier
    {
        /// <summary>
        /// Must stay unchanged while the effect is active, since Deactivate divides by its current
        /// value.
        /// </summary>
        [Range(0.1f, 10f)] public float ratio = 1;

        public void Run(float duartion, float ratio)
        {
            this.ratio = ratio;
            Run(duartion);
        }

        protected override void Activate()
        {
            var move = GetComponent<Move>();
            if (move)
            {
                move.Speed *= ratio;
            }
        }

        protected override void Deactivate()
        {
            var move = GetComponent<Move>();
            if (move)
            {
                move.Speed /= ratio;
            }
        }
    }
}
