/*
 * Moves an object back and forth along a sine wave between two points, in local or world space.
 */
namespace jalteren.WaterShaderPack
{
    public partial class MoveBetween : UnityEngine.MonoBehaviour
    {
        public float Speed;
        public bool local;
        public float TimeOffset;

        /// <summary>
        /// These defaults are replaced by any values saved with the component.
        /// </summary>
        public MoveBetween()
        {
            this.Start = UnityEngine.Vector3.zero;
            this.End = UnityEngine.Vector3.one;
            this.Speed = 0.1f;
            this.local = true;
        }

        void Update()
        {
            // A value in 0..1 that cycles every 2π/Speed seconds, about 63 seconds at the default
            // of 0.1; TimeOffset shifts the phase.
            var interpolation = UnityEngine.Mathf.Sin((UnityEngine.Time.time + this.TimeOffset) * this.Speed) * 0.5f + 0.5f;

            // The point between Start and End.
            var position = UnityEngine.Vector3.Lerp(this.Start, this.End, interpolation);

            if (this.local)
                this.transform.localPosition = position;
            else
                this.transform.position = position;
        }
    }
}
