/*
 * Small demo behaviours, each of which flips one water-shader setting every frame according to the
 * sign of the sine of game time, so each setting switches about every 3.14 seconds. The material
 * demos write a shader property only if the material has it; the others set fields on a
 * WaterShader component. The file also holds a component that loads a RenderTexture from Resources
 * into a height-map renderer that has none, and one that keeps turning its transform toward a
 * target.
 */
namespace jalteren.WaterShader
{
    ///=========================================================================
    /// 
    /// Example: Toggles between single & multi texture
    /// 
    ///=========================================================================
    public class CodeDemo1 : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Changes go to this material object itself, so every renderer sharing it sees them.
        /// </summary>
        public UnityEngine.Material Material;
        public UnityEngine.Texture Texture;

        private void Update()
        {
            // While the sine is positive the texture is set; otherwise the slot is cleared to
            // null.
            if (this.Material.HasProperty("_MainTex"))
                this.Material.SetTexture("_MainTex", CodeDemoHelper.HelperTimeSin > 0 ? this.Texture : null);
        }
    }


    ///=========================================================================
    /// 
    /// Example: Toggles that reflect the sky or nothing
    /// 
    ///=========================================================================
    public class CodeDemo17 : UnityEngine.MonoBehaviour
    {
        public WaterShader WaterShaderScript;
        
        private void Update()
        {
            // Sky reflection is on during the positive half of each sine cycle.
            this.WaterShaderScript.reflectSky = CodeDemoHelper.HelperTimeSin > 0;
        }
    }

    ///=========================================================================
    /// 
    /// Example: Toggles between reflecting the first layer or objects in the
    /// layer "ReflectionOnly"
    /// 
    ///=========================================================================
    public class CodeDemo18 : UnityEngine.MonoBehaviour
    {
        public WaterShader WaterShaderScript;

        private void Update()
        {
            // As a layer mask, 1 selects only layer 0.
            int firstLayerMask = 1;
            int reflectionOnlyMask = UnityEngine.LayerMask.GetMask("ReflectionOnly");

            // The test is < 0 here, so a sine of exactly zero picks the ReflectionOnly mask.
            this.WaterShaderScript.ReflectLayers = CodeDemoHelper.HelperTimeSin < 0 ? firstLayerMask : reflectionOnlyMask;
        }
    }


    ///=========================================================================
    /// 
    /// Example: Toggles between single & multi normal map texture
    /// 
    ///=========================================================================
    public class CodeDemo2 : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Material Material;
        public UnityEngine.Texture Texture;

        private void Update()
        {
            // The same toggle as the main texture demo, applied to _NormalTex.
            if (this.Material.HasProperty("_NormalTex"))
                this.Material.SetTexture("_NormalTex", CodeDemoHelper.HelperTimeSin > 0 ? this.Texture : null);
        }
    }


    ///=========================================================================
    /// 
    /// Example: Toggles the rendered height texture on and off
    /// 
    ///=========================================================================
    public class CodeDemo3 : UnityEngine.MonoBehaviour
    {
        public WaterShader WaterShaderScript;
        public jalteren.DepthMap.HeightMapRenderer TextureRenderer;

        private void Update()
        {
            // Assigns the renderer's height texture during the positive half of the cycle and null
            // otherwise.
            this.WaterShaderScript.heightTexture = CodeDemoHelper.HelperTimeSin > 0 ? this.TextureRenderer.HeightTexture : null;
        }
    }

    ///=========================================================================
    /// 
    /// Example: Toggles between single & multi foam texture
    /// 
    ///=========================================================================
    public class CodeDemo4 : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Material Material;
        public UnityEngine.Texture Texture;

        private void Update()
        {
            // The same toggle, applied to _FoamTex.
            if (this.Material.HasProperty("_FoamTex"))
                this.Material.SetTexture("_FoamTex", CodeDemoHelper.HelperTimeSin > 0 ? this.Texture : null);
        }
    }

    ///=========================================================================
    /// 
    /// Example: Toggles between two movement speeds
    /// 
    ///=========================================================================
    public class CodeDemo7 : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Material Material;

        private void Update()
        {
            // Only the x of _Movement changes: 0.05 while the sine is positive and 0.01 otherwise.
            if (this.Material.HasProperty("_Movement"))
                this.Material.SetVector("_Movement", new UnityEngine.Vector4(CodeDemoHelper.HelperTimeSin > 0 ? 0.05f : 0.01f, 0, 0, 0));
        }
    }

    ///=========================================================================
    /// 
    /// Example: Swings the light direction back and forth
    /// 
    ///=========================================================================
    public class CodeDemo8 : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Material Material;

        private void Update()
        {
            // The x of the light direction follows the sine scaled to -0.3..0.3 while y stays at
            // 1, so the light sways smoothly instead of switching.
            if (this.Material.HasProperty("_LightDir"))
                this.Material.SetVector("_LightDir",
                    new UnityEngine.Vector4(CodeDemoHelper.HelperTimeSin * 0.3f, 1, 0, 0));
        }
    }

    ///=========================================================================
    /// 
    /// Helper Methods
    /// 
    ///=========================================================================
    public class CodeDemoHelper
    {
        /// <summary>
        /// The sine of the seconds since start, in -1..1; it changes sign every pi seconds.
        /// </summary>
        public static float HelperTimeSin
        {
            get
            {
                return UnityEngine.Mathf.Sin(UnityEngine.Time.time);
            }
        }

        /// <summary>
        /// The same sine remapped to 0..1: -1 gives 0, 0 gives 0.5 and 1 gives 1.
        /// </summary>
        public static float HelperTimeNormalized
        {
            get
            {
                return (UnityEngine.Mathf.Sin(UnityEngine.Time.time) * 0.5f) + 0.5f;
            }
        }
    }
}





// Used to load RenderTextures from the Resources folder
[UnityEngine.ExecuteInEditMode]
public class LoadRenderTexture : UnityEngine.MonoBehaviour 
{
    /// <summary>
    /// Without this renderer, nothing is loaded.
    /// </summary>
    public jalteren.DepthMap.HeightMapRenderer HeightMapRenderer; 
    public string RenderTexturePath;

    /// <summary>
    /// ExecuteInEditMode lets Awake run in the editor as well, so the texture is also restored when
    /// a scene opens there.
    /// </summary>
    private void Awake ()
    {
        if (this.ShouldLoad())
            this.Load();
    }

    private bool ShouldLoad()
    {
        if (this.HeightMapRenderer == null || string.IsNullOrEmpty(this.RenderTexturePath))
            return false;

        // An existing texture is never replaced; only an empty slot is filled.
        if (this.HeightMapRenderer.HeightTexture == null)
            return true;

        return false;
    }

    private void Load()
    {
        // Resources.Load returns null when nothing is found at the path, which leaves the slot
        // empty.
        this.HeightMapRenderer.HeightTexture = UnityEngine.Resources.Load<UnityEngine.RenderTexture>(this.RenderTexturePath);
    }
}







/// <summary>
/// Turns this object's forward axis toward target every frame; with no target it keeps its current
/// rotation.
/// </summary>
public class LookAt : UnityEngine.MonoBehaviour
{
    public UnityEngine.Transform target;

    private void Update ()
    {
        if (this.target == null)
            return;

        this.transform.LookAt(target);
    }
}
