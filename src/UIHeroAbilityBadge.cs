/*
 * Shows a full or empty sprite for one ability level, and does nothing unless the image and both
 * sprites are assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHeroAbilityBadge : MonoBehaviour
{
    [SerializeField] Sprite emptySprite;
    [SerializeField] Sprite fullSprite;
    [SerializeField] Image image;

    public void Build(bool isFull)
    {
        if (image == null || emptySprite == null || fullSprite == null)
            return;

        image.sprite = isFull ? fullSprite : emptySprite;
    }
}
