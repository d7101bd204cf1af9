/*
 * Sets a beam's visual length. The Range setter stretches each particle renderer and moves each
 * hit marker to the beam's end, and OnValidate reapplies it after Inspector edits.
 */
using System.Linq;
using UnityEngine;

public class BeamRange : MonoBehaviour
{
    [SerializeField]
    private ParticleSystemRenderer[] _renderers;

    [SerializeField]
    private Transform[] _hits;

    [SerializeField] [Range(0f, 1000f)]
    protected float _range = 10;
    
    [Header("editor")]
    [SerializeField] [Tooltip("particle renderer 'lengthScale'=1 sometimes not equal 'unity unit' = 1 ")]
    private float _rendererFactor = 1f;
    

    public virtual float Range
    {
        get { return _range; }
        set
        {
            // Negative values clamp to zero; range 5 with factor 0.5 gives lengthScale 2.5 and
            // puts the hit markers at local z=5.
            _range = Mathf.Max(value, 0);

            foreach (var r in _renderers)
            {
                if (r != null)
                {
                    r.lengthScale = _range * _rendererFactor;
                }
            }
            
            foreach (var r in _hits)
            {
                if (r != null)
                {
                    r.localPosition = new Vector3(0, 0, _range);
                }
            }
        }
    }

    private void OnValidate()
    {
        Range = _range;
    }
}
