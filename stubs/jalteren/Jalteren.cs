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
    /// <summary>Renders the scene depth into a height texture: here makes an empty RenderTexture at Start if it has none, and announces it.</summary>
    public class HeightMapRenderer : MonoBehaviour
    {
        public int TextureSize = 256;
        [SerializeField] RenderTexture heightTexture;
        public event Action<RenderTexture> NewTextureCreated;

        public RenderTexture HeightTexture { get => heightTexture; set => heightTexture = value; }

        void Start() { if (heightTexture == null) Render(); }

        public void Render()
        {
            heightTexture = new RenderTexture(TextureSize, TextureSize, 0) { name = name + " height" };
            NewTextureCreated?.Invoke(heightTexture);
        }
    }

    /// <summary>Generates a height map from the scene: here makes a blank Texture2D at Start if it has none, and announces it.</summary>
    public class HeightMapGenerator : MonoBehaviour
    {
        public int TextureSize = 256;
        [SerializeField] Texture2D heightTexture;
        public event Action<Texture2D> NewTextureCreated;

        public Texture2D HeightTexture { get => heightTexture; set => heightTexture = value; }

        void Start() { if (heightTexture == null) Generate(); }

        public void Generate()
        {
            heightTexture = new Texture2D(TextureSize, TextureSize) { name = name + " height" };
            NewTextureCreated?.Invoke(heightTexture);
        }
    }
}
