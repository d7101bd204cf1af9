/*
 * Shows a height-map generator's texture in a UI RawImage. Start displays the current texture and
 * subscribes to NewTextureCreated, so each regeneration replaces the image; OnDestroy
 * unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace jalteren.DepthMap
{

    /// <summary>
    /// Start and OnDestroy also run in the editor, so the preview updates outside Play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class DisplayGeneratedTexture : MonoBehaviour
    {
        public HeightMapGenerator Generator;
        public RawImage DisplayImage;
        public bool ExecuteInEditor = true;

        private void Start()
        {
            DisplayImage.texture = Generator.HeightTexture;
            Generator.NewTextureCreated += GeneratorOnNewTextureCreated;
        }

        private void OnDestroy()
        {
            Generator.NewTextureCreated -= GeneratorOnNewTextureCreated;
        }

        private void GeneratorOnNewTextureCreated(Texture2D texture2D)
        {
            DisplayImage.texture = texture2D;
        }
    }
}
