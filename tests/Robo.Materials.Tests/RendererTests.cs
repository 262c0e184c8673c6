/*
 * Tests of RoboMaterialRenderer, each built by Assets.Enable with two renderers and a preset.
 * Enabling puts the preset's pattern material and the material's swatch UV on every renderer, and
 * a null preset falls back to the database's default preset. The renderers follow later pattern
 * and swatch changes of the material until SetOverridePattern pins a material of its own, and
 * clearing roboMaterial or destroying the component releases an owned swatch.
 */
using System.Linq;
using Robo.Example;
using UnityEngine;
using Xunit;

namespace Robo.Materials.Tests
{
    public class RendererTests
    {
        [Fact]
        public void EnablingAppliesThePresetToEveryRenderer()
        {
            RoboMaterialPreset preset = Host.Create<RoboMaterialPreset>("Dotted", "m_Material", Host.CreateDefinition("Dots", "Alt"));
            RoboMaterialRenderer component = Assets.Enable(preset);
            // With no preset, the component takes the default preset's definition, whose pattern
            // is "Stripes".
            RoboMaterialRenderer fallback = Assets.Enable(null);

            foreach (Renderer renderer in component.renderers)
            {
                Assert.Equal("Dots", renderer.sharedMaterial.name);
                // Each renderer's property block carries the UV of the component's current swatch.
                Assert.Equal(MaterialRuntime.GetSwatchUV(component.roboMaterial.currentSwatch.id), Assets.SwatchUV(renderer));
            }
            Assert.Equal((Color32)Host.AltColors[0], Assets.Texel(component.roboMaterial.currentSwatch, 0));
            Assert.Same(MaterialDatabase.defaultPreset.definition, fallback.roboMaterial.currentDefinition);
            Assert.All(fallback.renderers, renderer => Assert.Equal("Stripes", renderer.sharedMaterial.name));
            Object.Destroy(component);
            Object.Destroy(fallback);
        }

        [Fact]
        public void RenderersFollowTheMaterialUntilAnOverridePattern()
        {
            RoboMaterialRenderer other = Assets.Enable(MaterialDatabase.defaultPreset);
            RoboMaterialRenderer component = Assets.Enable(MaterialDatabase.defaultPreset);
            Renderer renderer = component.renderers.Last();
            Material ports = MaterialDatabase.portAssigmentMaterial;

            // The colour override gives this component its own swatch, and its renderers' blocks
            // switch to it while the other component stays on the shared swatch.
            component.roboMaterial.OverrideColor("Color 1", Assets.Yellow);
            Assert.Equal(MaterialRuntime.GetSwatchUV(component.roboMaterial.currentSwatch.id), Assets.SwatchUV(renderer));
            Assert.NotEqual(Assets.SwatchUV(other.renderers.First()), Assets.SwatchUV(renderer));

            component.roboMaterial.patternOverrideId = "Dots";
            Assert.Equal("Dots", renderer.sharedMaterial.name);

            // A pattern set through SetOverridePattern wins even after the material's own pattern
            // override is cleared.
            component.SetOverridePattern(ports);
            component.roboMaterial.patternOverrideId = string.Empty;
            Assert.Same(ports, renderer.sharedMaterial);

            component.SetOverridePattern(null);
            // Removing the override pattern returns the renderers to the definition's "Stripes".
            Assert.Equal("Stripes", renderer.sharedMaterial.name);

            RoboMaterialSwatch swatch = component.roboMaterial.currentSwatch;
            // Setting roboMaterial to null releases the owned swatch, which is then inactive.
            component.roboMaterial = null;
            Assert.Null(component.roboMaterial);
            Assert.False(swatch.IsActive());
            Object.Destroy(component);
            Object.Destroy(other);
        }

        [Fact]
        public void ResetToPresetRestoresThePresetAndDestroyReleasesTheSwatch()
        {
            RoboMaterialRenderer component = Assets.Enable(MaterialDatabase.defaultPreset);
            Renderer renderer = component.renderers.First();

            component.roboMaterial.currentDefinition = Host.CreateDefinition("Dots", "Alt");
            Assert.Equal("Dots", renderer.sharedMaterial.name);
            // ResetToPreset brings back the preset's definition and, with it, the preset's pattern
            // on the renderers.
            component.ResetToPreset();
            Assert.Same(MaterialDatabase.defaultPreset.definition, component.roboMaterial.currentDefinition);
            Assert.Equal("Stripes", renderer.sharedMaterial.name);

            component.roboMaterial.OverrideColor("Color 1", Assets.Yellow);
            RoboMaterialSwatch swatch = component.roboMaterial.currentSwatch;
            // Destroying the component releases the swatch its override had taken.
            Object.Destroy(component);
            Assert.False(swatch.IsActive());
        }
    }
}
