/*
 * Reports whether a UI rectangle reaches past the screen; one corner outside is enough to count as
 * off screen.
 */
using UnityEngine;

namespace TDCore
{
    public static class UIUtilities
    {
        public static bool IsRectTransformOutOfScreen(RectTransform rt)
        {
            // World corners are compared with pixel bounds, and these match for a screen-space
            // overlay canvas.
            var visibleBounds = new Rect(0, 0, Screen.width, Screen.height);
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);

            foreach (var corner in corners)
            {
                if (!visibleBounds.Contains(corner))
                    return true;
            }
            return false;
        }
    }

}
