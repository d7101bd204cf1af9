// The serialized fields of the jalteren water-shader pack's partial classes, kept apart from their logic.
namespace jalteren.WaterShaderPack
{
    public partial class Rotate : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Vector3 Angle;
    }

    public partial class MoveBetween : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Vector3 Start;
        public UnityEngine.Vector3 End;
    }
}
