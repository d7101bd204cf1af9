// The jalteren water-shader pack's demo scene (job 26): the water (its material, shader script and height maps),
// the demo scripts that switch its settings over time, an object that turns and one that floats, the height-map
// previews and the screenshot tool. `dotnet run --project host Jalteren`.
using jalteren.DepthMap;
using jalteren.DistortionShaderPack;
using jalteren.WaterShader;
using jalteren.WaterShaderPack;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static partial class Scenes
    {
        static void Jalteren()
        {
            // The camera gets no rotation here; where it points is left to the LookAt component
            // added further down, which is given the buoy's transform as its target.
            var camera = Go("Main Camera", new Vector3(0, 5, -10));
            camera.tag = "MainCamera";
            camera.Add<Camera>();
            var canvas = Go("Canvas", null, true).Add<Canvas>().transform;
            // The pack's assets: the water shader (its properties), its material and textures, a depth texture in Resources.
            var shader = Shader.Find("jalteren/Water");
            // These property names are added to the shader before the material is created from it
            // on the next line.
            shader.AddProperties("_MainTex", "_NormalTex", "_FoamTex", "_Movement", "_LightDir");
            var material = new Material(shader) { name = "Water" };
            // Stored under "WaterDepth", the same string given to LoadRenderTexture as
            // RenderTexturePath below, so the two are paired by that key.
            Resources.s_Assets["WaterDepth"] = new RenderTexture(256, 256, 0) { name = "WaterDepth" };

            var water = Go("Water");
            // One Material instance is shared by the water, the rock, the buoy and the CodeDemo
            // objects, so a setting any of them changes on it shows on all of them.
            water.Add<MeshRenderer>(r => r.sharedMaterial = material);
            var waterShader = water.Add<WaterShader>();
            // This height-map renderer is given to LoadRenderTexture, CodeDemo3 and the
            // RenderedHeightMap preview; the generator on the next line feeds only the
            // GeneratedHeightMap preview.
            var depth = water.Add<HeightMapRenderer>();
            var generator = water.Add<jalteren.DepthMap.HeightMapGenerator>(g => g.HeightTexture = new Texture2D(256, 256) { name = "Water height" });
            water.Add<LoadRenderTexture>(l => { l.HeightMapRenderer = depth; l.RenderTexturePath = "WaterDepth"; });

            var demos = Go("Demos").transform;
            // Each demo that takes a texture gets its own 256 by 256 one, named after what it is
            // for.
            Go("CodeDemo1", demos).Add<CodeDemo1>(d => { d.Material = material; d.Texture = new Texture2D(256, 256) { name = "WaterTexture" }; });
            Go("CodeDemo2", demos).Add<CodeDemo2>(d => { d.Material = material; d.Texture = new Texture2D(256, 256) { name = "WaterNormals" }; });
            // CodeDemo3, CodeDemo17 and CodeDemo18 work through the water's script rather than
            // through the material.
            Go("CodeDemo3", demos).Add<CodeDemo3>(d => { d.WaterShaderScript = waterShader; d.TextureRenderer = depth; });
            Go("CodeDemo4", demos).Add<CodeDemo4>(d => { d.Material = material; d.Texture = new Texture2D(256, 256) { name = "WaterFoam" }; });
            Go("CodeDemo7", demos).Add<CodeDemo7>(d => d.Material = material);
            Go("CodeDemo8", demos).Add<CodeDemo8>(d => d.Material = material);
            Go("CodeDemo17", demos).Add<CodeDemo17>(d => d.WaterShaderScript = waterShader);
            Go("CodeDemo18", demos).Add<CodeDemo18>(d => d.WaterShaderScript = waterShader);

            Go("Rock", new Vector3(3, 0, 0)).Add<MeshRenderer>(r => r.sharedMaterial = material).gameObject.Add<Rotate>();
            // The buoy's MoveBetween gets an End of (0, 1, 0) and a Speed of 1; the buoy also
            // shares the water material.
            var buoy = Go("Buoy").Add<MoveBetween>(m => { m.End = new Vector3(0, 1, 0); m.Speed = 1; });
            buoy.gameObject.Add<MeshRenderer>(r => r.sharedMaterial = material);
            camera.Add<LookAt>(l => l.target = buoy.transform);

            // Each preview is a RawImage under the canvas, and its display component is handed
            // that same RawImage as DisplayImage.
            var rendered = Go("RenderedHeightMap", canvas, true).Add<RawImage>();
            rendered.gameObject.Add<DisplayRenderedTexture>(d => { d.Renderer = depth; d.DisplayImage = rendered; });
            var generated = Go("GeneratedHeightMap", canvas, true).Add<RawImage>();
            generated.gameObject.Add<DisplayGeneratedTexture>(d => { d.Generator = generator; d.DisplayImage = generated; });

            Go("ScreenShotTool").Add<ScreenShotTool>();
        }
    }
}
