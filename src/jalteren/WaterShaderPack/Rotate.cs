/*
 * Spins the object around the Angle axis by Speed degrees each frame, so the turn rate follows the
 * frame rate.
 */
namespace jalteren.WaterShaderPack
{
    public partial class Rotate : UnityEngine.MonoBehaviour 
    {
        public float Speed;

        public Rotate()
        {
            this.Speed = 0.1f;
            this.Angle = UnityEngine.Vector3.up;
        }

        void Update()
        {
            this.transform.Rotate(this.Angle, this.Speed);
        }
    }
}
