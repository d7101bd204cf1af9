/*
 * Keeps a UI RectTransform placed over a world-space Transform, in edit mode too, by re-anchoring
 * it every LateUpdate; when there is no target it can remove itself.
 */
using UnityEngine;
using UnityEngine.UI.CoolSlider;

[ExecuteInEditMode]
public partial class RectTransformFollowTransform : MonoBehaviour
{
    private RectTransform _rect;
    private Camera _camera;

    public Transform target;
    public Vector2 anchorOffset;
    public RectTransform canvasRect;
    public bool removeIfNoTarget = true;

    private void Reset()
    {
        if (_rect == null)
            _rect = GetComponent<RectTransform>();
        if (_camera == null)
            _camera = Camera.main;
        if (canvasRect == null)
        {
            var canvas = GetComponentInParent<Canvas>();
            if (canvas != null)
                canvasRect = canvas.GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// Reset doubles as runtime setup here, filling in the rect, Camera.main and the parent canvas
    /// rect when they are missing.
    /// </summary>
    private void Start()
    {
        Reset();
        UpdatePosition();
    }

    private void LateUpdate()
    {
        UpdatePosition();
    }


    private void UpdatePosition()
    {
        if (target == null)
        {
            if (removeIfNoTarget)
                Destroy(gameObject);
            return;
        }

        if (_camera == null || _rect == null)
            return;

        // The position is rebuilt from the target each frame, and anchorOffset is then added in
        // anchored space.
        _rect.AnchorWorld(target.position + targetOffset);
        _rect.anchoredPosition += anchorOffset;
    }
}
