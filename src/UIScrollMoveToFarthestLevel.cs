/*
 * Once the scroll content has had a frame to lay out, finds the interactable button child farthest
 * from the content origin and scrolls the ScrollRect to it. At full speed it jumps there;
 * otherwise it eases toward it each frame until the movement stalls.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UIScrollMoveToFarthestLevel : MonoBehaviour
{
    /// <summary>
    /// Also the slider's upper bound; a speed at this value means an instant jump instead of
    /// easing.
    /// </summary>
    private const float maxSpeed = 10.0f;

    [Range(0.1f, maxSpeed)] public float speed = maxSpeed;

    private IEnumerator Start()
    {
        yield return null; // ждем один фрейм для того, чтобы контент успел инициализироваться

        ScrollRect scrollRect = GetComponent<ScrollRect>();
        float maxDist = -1.0f;
        RectTransform farest = null;

        foreach (RectTransform child in scrollRect.content)
        {
            Button button = child.GetComponent<Button>();
            if (button == null || !button.interactable)
                continue;
            
            // Squared length is enough for comparing and avoids a square root; starting maxDist at
            // -1 lets a child sitting exactly at the origin still be chosen.
            float dist = child.anchoredPosition.sqrMagnitude;
            if (dist > maxDist)
            {
                maxDist = dist;
                farest = child;
            }
        }

        if (farest == null)
            yield break;

        Vector2 targetPos = farest.anchoredPosition;
        // Divides by the content size so the target is a fraction comparable to
        // normalizedPosition; e.g. x 300 in a content width of 1200 gives 0.25.
        targetPos.x = targetPos.x / scrollRect.content.sizeDelta.x;
        targetPos.y = targetPos.y / scrollRect.content.sizeDelta.y;

        if (speed >= maxSpeed)
        {
            scrollRect.normalizedPosition = targetPos;
        }
        else
        {
            while (true)
            {
                Vector2 oldNormPos = scrollRect.normalizedPosition;
                // Each frame closes a share deltaTime * speed of the remaining gap, so steps
                // shrink near the target; at speed 5 and 0.02 s per frame, 10% is closed.
                scrollRect.normalizedPosition +=
                    (targetPos - scrollRect.normalizedPosition) * Time.deltaTime * speed;

                // Ends once a frame moves the position by less than 0.001 in length.
                if ((oldNormPos - scrollRect.normalizedPosition).sqrMagnitude < 0.000001f)
                    break;

                yield return null;
            }
        }
    }
}
