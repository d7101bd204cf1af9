/*
 * Eases this object from the position recorded in Start toward targetPoint over duration seconds,
 * shaped by curve, in local or world space, then removes this component.
 */
using UnityEngine;

public partial class AutoMoveTo : MonoBehaviour
{
    public AnimationCurve curve;
    // animate
    public float duration = 1;

    public bool useLocalPosition = true;
    private float _linearProgress;

    private void Start()
    {
        _initialPosition = useLocalPosition ? transform.localPosition : transform.position;
    }

    private void Update()
    {
        if (curve != null)
        {
            if (_linearProgress < 1f)
            {
                // Progress is time-based, not frame-based: with duration 2 and 0.5 s frames it
                // gains 0.25 per frame and passes 1 after four frames. The next Update then
                // destroys the component.
                _linearProgress += Time.deltaTime / duration;

                var vPos = Vector3.Lerp(_initialPosition, targetPoint, curve.Evaluate(_linearProgress));

                if (useLocalPosition)
                {
                    transform.localPosition = vPos;
                }
                else
                {
                    transform.position = vPos;
                }
            }
            else
            {
                Destroy(this);
            }
        }
    }
}
