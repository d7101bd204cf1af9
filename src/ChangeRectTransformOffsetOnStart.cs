/*
 * Applies the configured offsetMin and offsetMax once at Start, only if a RectTransform is
 * present.
 */
using UnityEngine;

public class ChangeRectTransformOffsetOnStart : MonoBehaviour
{
    public Vector2 offsetMin;
    public Vector2 offsetMax;

    private void Start()
    {
        var trans = GetComponent<RectTransform>();
        if (trans != null)
        {
            trans.offsetMin = offsetMin;
            trans.offsetMax = offsetMax;
        }
    }
}
