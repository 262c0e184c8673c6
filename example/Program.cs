// The host's stand-in for Unity's part: enables a renderer, runs frames and prints what reached
// the renderers and the palette texture.
using System;
using BeauRoutine;
using Robo.Materials;
using UnityEngine;

namespace Robo.Example
{
    /// <summary>
    /// Runs one renderer component through its life: builds the assets, gives it a preset, enables
    /// it, then overrides a colour and the theme, then destroys it. After each stage it prints each
    /// renderer's pattern and _RoboMaterialID, plus the palette texels of the last renderer's
    /// swatch.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Host.CreateAssets();

            Renderer[] renderers = { new Renderer { name = "Body" }, new Renderer { name = "Arm" } };
            RoboMaterialRenderer component = new RoboMaterialRenderer();
            // Fill sets the private serialized fields by reflection before the component is
            // enabled, because enabling sends OnEnable at once.
            Host.Fill(component, "m_Renderers", renderers, "m_Preset", MaterialDatabase.defaultPreset);
            component.enabled = true;
            // Runs every call queued with Routine.StartCall so far, so deferred work shows up in
            // the printout.
            Routine.RunFrame();
            Print("Preset", component, renderers);

            component.roboMaterial.OverrideColor("Color 2", new Color32(255, 255, 0, 255));
            component.roboMaterial.themeOverrideId = "Alt";
            Routine.RunFrame();
            Print("Color 2 overridden, theme Alt", component, renderers);

            // The swatch is read before Destroy so it can still be checked afterwards; Destroy
            // sends OnDestroy synchronously here.
            RoboMaterialSwatch swatch = component.roboMaterial.currentSwatch;
            UnityEngine.Object.Destroy(component);
            Console.WriteLine("== Destroyed: swatch " + (swatch.IsActive() ? "still in use" : "released"));
        }

        private static void Print(string inTitle, RoboMaterialRenderer inComponent, Renderer[] inRenderers)
        {
            Console.WriteLine("== " + inTitle + (inComponent.roboMaterial.IsUsingDefaultSwatch() ? " (default swatch)" : " (own swatch)"));

            MaterialPropertyBlock properties = new MaterialPropertyBlock();
            // After the loop this holds the last renderer's value, and the palette dump below
            // reads it.
            Vector4 swatchUV = default(Vector4);
            foreach (Renderer renderer in inRenderers)
            {
                renderer.GetPropertyBlock(properties);
                swatchUV = properties.GetVector("_RoboMaterialID");
                Console.WriteLine($"{renderer.name}: pattern {renderer.sharedMaterial?.name}, _RoboMaterialID ({swatchUV.x}, {swatchUV.y})");
            }

            Texture2D palette = (Texture2D)Shader.GetGlobalTexture("_RoboMaterialPalette");
            for (int i = 0; i < MaterialRuntime.SwatchSize; ++i)
            {
                (int x, int y) = Host.PaletteTexel(swatchUV, i);
                Color32 texel = palette.GetPixel(x, y);
                // Stored bytes survive the Color round trip exactly: 200 becomes 200/255, and
                // Math.Round(200.0) gives 200 again.
                Console.WriteLine($"  Color {i}: #{texel.r:X2}{texel.g:X2}{texel.b:X2}{texel.a:X2}");
            }
        }
    }
}
