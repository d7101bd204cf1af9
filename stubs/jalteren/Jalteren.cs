// Stand-in for the jalteren water-shader pack parts src/ lacks (WaterShader, DepthMap.HeightMapRenderer, DepthMap.HeightMapGenerator): plain holders of their settings and textures.
using System;
using UnityEngine;

namespace jalteren.WaterShader
{
    /// <summary>The water surface's script: the settings the demos switch (nothing is rendered; a change is logged, as the water would show it).</summary>
    public class WaterShader : MonoBehaviour
    {
        [SerializeField] bool m_ReflectSky = true;
        [SerializeField] LayerMask m_ReflectLayers = -1;
        [SerializeField] Texture m_HeightTexture;

        public bool reflectSky { get => m_ReflectSky; set => Show("reflectSky", ref m_ReflectSky, value, value.ToString()); }
        public LayerMask ReflectLayers { get => m_ReflectLayers; set => Show("ReflectLayers", ref m_ReflectLayers, value, value.ToString()); }
        public Texture heightTexture { get => m_HeightTexture; set => Show("heightTexture", ref m_HeightTexture, value, value ? value.name : "none"); }

        void Show<T>(string setting, ref T field, T value, string shown)
        {
            if (!Equals(field, value)) Debug.Log("WaterShader " + name + ": " + setting + " = " + shown);
            field = value;
        }
    }
}

namespace jalteren.DepthMap
{
    /// <summary>Renders the scene depth into a height texture: here a holder of the texture it was given (nothing renders).</summary>
    public class HeightMapRenderer : MonoBehaviour
    {
        [SerializeField] RenderTexture heightTexture;
        public event Action<RenderTexture> NewTextureCreated;

        public RenderTexture HeightTexture { get => heightTexture; set => heightTexture = value; }
    }

    /// <summary>Generates a height map from the scene: here a holder of the texture it was given (nothing generates).</summary>
    public class HeightMapGenerator : MonoBehaviour
    {
        [SerializeField] Texture2D heightTexture;
        public event Action<Texture2D> NewTextureCreated;

        public Texture2D HeightTexture { get => heightTexture; set => heightTexture = value; }
    }
}
