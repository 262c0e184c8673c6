// Shared set-up: the assets are created once, as Unity loads them before any script runs, since
// the database and the palette are process-wide singletons. Tests run one at a time.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BeauRoutine;
using BeauUtil;
using Robo.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Robo.Materials.Tests
{
    internal static class Assets
    {
        internal static readonly Color32 Yellow = new Color32(255, 255, 0, 255);

        [ModuleInitializer]
        internal static void Load()
        {
            Host.CreateAssets();
        }

        /// <summary>
        /// A theme of the test's own, with the "Default" colours.
        /// </summary>
        internal static ColorTheme NewTheme()
        {
            ColorTheme theme = new ColorTheme();
            Host.DefaultColors.CopyTo(theme.colors, 0);
            return theme;
        }

        internal static Texture2D Palette
        {
            get { return MaterialRuntime.instance.m_PaletteTexture; }
        }

        /// <summary>
        /// Reads a swatch slot's texel from the palette texture as it stands.
        /// </summary>
        internal static Color32 Read(int inSwatchId, int inIndex)
        {
            (int x, int y) = Host.PaletteTexel(MaterialRuntime.GetSwatchUV(inSwatchId), inIndex);
            return Palette.GetPixel(x, y);
        }

        /// <summary>
        /// Writes a texel behind the runtime's back, to see whether an upload rewrites it.
        /// </summary>
        internal static void Overwrite(int inSwatchId, int inIndex, Color32 inColor)
        {
            (int x, int y) = Host.PaletteTexel(MaterialRuntime.GetSwatchUV(inSwatchId), inIndex);
            Palette.SetPixel(x, y, inColor);
        }

        /// <summary>
        /// Runs one frame, then reads a swatch slot's texel.
        /// </summary>
        internal static Color32 Texel(RoboMaterialSwatch inSwatch, int inIndex)
        {
            Routine.RunFrame();
            return Read(inSwatch.id, inIndex);
        }

        internal static SharedRef<RoboMaterial> Live(RoboMaterial inMaterial)
        {
            SharedRef<RoboMaterial> reference = default(SharedRef<RoboMaterial>);
            reference.Set(inMaterial);
            return reference;
        }

        internal static RoboMaterialRenderer Enable(RoboMaterialPreset inPreset)
        {
            RoboMaterialRenderer component = Host.Fill(new RoboMaterialRenderer(), "m_Renderers", new[] { new Renderer(), new Renderer() }, "m_Preset", inPreset);
            component.enabled = true;
            return component;
        }

        internal static Vector4 SwatchUV(Renderer inRenderer)
        {
            MaterialPropertyBlock properties = new MaterialPropertyBlock();
            inRenderer.GetPropertyBlock(properties);
            return properties.GetVector("_RoboMaterialID");
        }
    }

    /// <summary>
    /// Writes down what a theme, a material or a definition tells its listeners.
    /// </summary>
    internal sealed class Recorder : ColorTheme.IUpdateListener, RoboMaterial.IUpdateListener, RoboMaterialDefinition.IUpdateListener
    {
        private readonly List<string> m_Events = new List<string>();

        public List<string> Events
        {
            get { return m_Events; }
        }

        public void OnColorChanged(int inColorIndex, Color inColor) { m_Events.Add("color " + inColorIndex); }
        public void OnAllColorsChanged() { m_Events.Add("all colors"); }
        public void OnPatternChanged(Material inPattern) { m_Events.Add("pattern " + inPattern?.name); }
        public void OnSwatchAssigned(RoboMaterialSwatch inSwatch) { m_Events.Add("swatch"); }
        public void OnPatternChanged(string inPatternId) { m_Events.Add("pattern " + inPatternId); }
        public void OnThemeChanged(string inThemeId) { m_Events.Add("theme " + inThemeId); }
        public void OnColorChanged(int inIndex, int inThemeIndex, Color inColor) { m_Events.Add("color " + inIndex); }
        public void OnResync() { m_Events.Add("resync"); }
    }
}
