// The host's stand-in for Unity's asset loading: creates the paint system's assets with
// ScriptableObject.CreateInstance and fills their [SerializeField] fields by reflection, the way
// Unity's deserializer fills them from the project's asset files. The tests use the same assets.
using System.Reflection;
using Robo.Materials;
using UnityEngine;

namespace Robo.Example
{
    public static class Host
    {
        public const string DefaultPaintThemeGUID = "5f0c2a9e-1b7d-4c3e-9a61-2d8e7f4b0c13";

        // Theme colours: "Default" and "Alt" differ at every index.
        public static readonly Color[] DefaultColors = { new Color32(200, 40, 40, 255), new Color32(40, 160, 60, 255), new Color32(30, 60, 200, 255), new Color32(240, 240, 240, 255) };
        public static readonly Color[] AltColors = { new Color32(250, 140, 0, 255), new Color32(0, 150, 150, 255), new Color32(120, 40, 160, 255), new Color32(90, 90, 90, 255) };

        #region Fields

        /// <summary>
        /// Sets serialized fields, given as name and value pairs, on any object.
        /// </summary>
        public static T Fill<T>(T ioTarget, params object[] inFields)
        {
            for (int i = 0; i < inFields.Length; i += 2)
            {
                FieldInfo field = ioTarget.GetType().GetField((string)inFields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                field.SetValue(ioTarget, inFields[i + 1]);
            }
            return ioTarget;
        }

        public static T Create<T>(string inName, params object[] inFields) where T : ScriptableObject, new()
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = inName;
            return Fill(asset, inFields);
        }

        #endregion // Fields

        #region Assets

        /// <summary>
        /// Ten enabled slots "Color 0".."Color 9": the first five follow the theme, the rest are
        /// custom colours.
        /// </summary>
        public static RoboMaterialDefinition CreateDefinition(string inPatternId, string inThemeId)
        {
            RoboMaterialDefinition.ColorSlot[] slots = new RoboMaterialDefinition.ColorSlot[MaterialRuntime.SwatchSize];
            for (int i = 0; i < slots.Length; ++i)
            {
                slots[i] = new RoboMaterialDefinition.ColorSlot { Name = "Color " + i, Enabled = true, ThemeIndex = i < 5 ? i % 4 : -1, Color = new Color32((byte)(i * 25), 100, 50, 255) };
            }
            return Fill(new RoboMaterialDefinition(), "m_PatternID", inPatternId, "m_ThemeID", inThemeId, "m_ColorData", slots);
        }

        /// <summary>
        /// Creates the themes, patterns, a robot preset, the database and the runtime asset that
        /// MaterialRuntime loads from Resources, and returns the database.
        /// </summary>
        public static MaterialDatabase CreateAssets()
        {
            ColorThemePreset defaultTheme = Create<ColorThemePreset>("Default", "m_Theme", Fill(new ColorTheme(), "m_Name", "Default", "m_Colors", DefaultColors.Clone()));
            ColorThemePreset altTheme = Create<ColorThemePreset>("Alt", "m_Theme", Fill(new ColorTheme(), "m_Name", "Alt", "m_Colors", AltColors.Clone()));
            RoboMaterialPreset preset = Create<RoboMaterialPreset>("Robot", "m_Material", CreateDefinition("Stripes", "Default"));

            MaterialDatabase database = Create<MaterialDatabase>("MaterialDatabase",
                "m_PatternMaterials", new[] { new Material { name = "Stripes" }, new Material { name = "Dots" } },
                "m_ThemePresets", new[] { defaultTheme, altTheme },
                "m_DefaultMaterialPreset", preset,
                "m_DefaultPaintThemeGUID", DefaultPaintThemeGUID,
                "m_PortAssignmentMaterial", new Material { name = "Ports" });
            Create<MaterialRuntimeAsset>("MaterialRuntimeAsset", "m_Database", database);
            return database;
        }

        /// <summary>
        /// The palette texel of a swatch slot, from the swatch UV that shaders get.
        /// </summary>
        public static (int, int) PaletteTexel(Vector4 inSwatchUV, int inIndex)
        {
            return ((int)System.Math.Round(inSwatchUV.x * MaterialRuntime.PaletteSize) + inIndex, (int)System.Math.Round(inSwatchUV.y * MaterialRuntime.PaletteSize));
        }

        #endregion // Assets
    }
}
