/*
 * Extends BeamRange so that setting Range also rescales the victims transforms along the beam.
 */
using UnityEngine;

public partial class BeamRangeScale : BeamRange
{
    [SerializeField][Header("scale")]
    private Transform[] victims;

    public override float Range
    {
        get => base.Range;
        set
        {
            base.Range = value;

            var v = scaleFactor;
            // Axes of scaleFactor near 1 stay unscaled, and the others are multiplied by the
            // range; (1,1,0.5) at range 10 gives (1,1,5).
            if (!Mathf.Approximately(v.x, 1)) v.x *= _range;
            if (!Mathf.Approximately(v.y, 1)) v.y *= _range;
            if (!Mathf.Approximately(v.z, 1)) v.z *= _range;
            
            foreach (var r in victims)
            {
                if(r == null) continue;
                
                r.localScale = v;
            }
        }
    }
}
