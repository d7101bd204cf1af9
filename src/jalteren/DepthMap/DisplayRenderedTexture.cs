/*
 * Shows a height-map renderer's texture in a UI RawImage. Start displays the current texture and
 * subscribes to NewTextureCreated, so each later render replaces the image; OnDestroy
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
    public class DisplayRenderedTexture : MonoBehaviour
    {
        public HeightMapRenderer Renderer;
        public RawImage DisplayImage;
        public bool ExecuteInEditor = true;

        private void Start()
        {
            DisplayImage.texture = Renderer.HeightTexture;
            Renderer.NewTextureCreated += RendererOnNewTextureCreated;
        }

        private void OnDestroy()
        {
            Renderer.NewTextureCreated -= RendererOnNewTextureCreated;
        }

        private void RendererOnNewTextureCreated(RenderTexture renderTexture)
        {
            DisplayImage.texture = renderTexture;
        }
    }
}
