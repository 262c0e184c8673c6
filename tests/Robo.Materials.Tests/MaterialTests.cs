/*
 * Tests of how a live RoboMaterial picks, shares and releases palette swatches. While a material
 * has no overrides, every live material of a definition uses the swatch of that definition's
 * default material. A colour or theme override, or overrides set before the first reference, move
 * it onto a swatch of its own, which then follows later definition changes unless an override
 * covers the slot. Materials go live through Assets.Live and are released with Set(null) at the
 * end of each test, so their swatches return to the runtime; colours are checked only after a
 * frame, because uploads are queued.
 */
using BeauUtil;
using Robo.Example;
using UnityEngine;
using Xunit;

namespace Robo.Materials.Tests
{
    public class MaterialTests
    {
        [Fact]
        public void UncustomisedMaterialsShareTheDefaultSwatchUntilReleased()
        {
            RoboMaterialDefinition definition = Host.CreateDefinition("Stripes", "Default");
            SharedRef<RoboMaterial> first = Assets.Live(new RoboMaterial(definition));
            SharedRef<RoboMaterial> second = Assets.Live(new RoboMaterial(definition));
            RoboMaterialSwatch swatch = first.Value.currentSwatch;

            Assert.True(first.Value.IsUsingDefaultSwatch());
            // The shared swatch belongs to the definition's defaultMaterial.
            Assert.Same(definition.defaultMaterial.currentSwatch, swatch);
            Assert.Same(swatch, second.Value.currentSwatch);
            Assert.Equal("Stripes", first.Value.currentPattern.name);
            // Once a frame has run, slot 1 of the shared swatch holds the Default theme's colour
            // 1.
            Assert.Equal((Color32)Host.DefaultColors[1], Assets.Texel(swatch, 1));

            first.Set(null);
            // The swatch stays active while any live material still uses it, and goes inactive
            // only when the second one lets go.
            Assert.True(swatch.IsActive());
            second.Set(null);
            Assert.False(swatch.IsActive());
        }

        [Fact]
        public void ColorOverrideOnALiveMaterialTakesItsOwnSwatch()
        {
            RoboMaterialDefinition definition = Host.CreateDefinition("Stripes", "Default");
            SharedRef<RoboMaterial> shared = Assets.Live(new RoboMaterial(definition));
            SharedRef<RoboMaterial> material = Assets.Live(new RoboMaterial(definition));
            Recorder recorder = new Recorder();
            material.Value.AddListener(recorder);

            Assert.True(material.Value.OverrideColor("Color 2", Assets.Yellow));
            // Overriding again under the lower-case name returns false and records no second
            // swatch event.
            Assert.False(material.Value.OverrideColor("color 2", Assets.Yellow));

            Assert.False(material.Value.IsUsingDefaultSwatch());
            // The first override moved the material onto its own swatch, reported as a single
            // OnSwatchAssigned.
            Assert.Equal(new[] { "swatch" }, recorder.Events);
            Assert.Equal(Assets.Yellow, Assets.Texel(material.Value.currentSwatch, 2));
            // The other material's shared swatch still shows the definition colour, so the
            // override stayed on the owned swatch; a plain read is enough because Texel has
            // already run the frame.
            Assert.Equal((Color32)Host.DefaultColors[2], Assets.Read(shared.Value.currentSwatch.id, 2));
            shared.Set(null);
            material.Set(null);
        }

        [Fact]
        public void ThemeAndPatternOverridesTakeEffectOnALiveMaterial()
        {
            RoboMaterialDefinition definition = Host.CreateDefinition("Stripes", "Default");
            SharedRef<RoboMaterial> material = Assets.Live(new RoboMaterial(definition));
            Recorder recorder = new Recorder();
            material.Value.AddListener(recorder);

            // The theme override moves the material to its own swatch, giving the "swatch" event,
            // and the pattern override gives "pattern Dots".
            material.Value.themeOverrideId = "Alt";
            material.Value.patternOverrideId = "Dots";
            // The definition's pattern no longer reaches a material with its own.
            definition.patternID = "Missing";

            // The definition's later pattern change adds no event, because the material's own
            // pattern hides it.
            Assert.Equal(new[] { "swatch", "pattern Dots" }, recorder.Events);
            Assert.Equal("Dots", material.Value.currentPattern.name);
            // Slot 0 now resolves from the Alt theme.
            Assert.Equal((Color32)Host.AltColors[0], Assets.Texel(material.Value.currentSwatch, 0));
            material.Set(null);
        }

        [Fact]
        public void ClearingOverridesRestoresTheDefinitionColors()
        {
            RoboMaterialDefinition definition = Host.CreateDefinition("Stripes", "Default");
            SharedRef<RoboMaterial> material = Assets.Live(new RoboMaterial(definition));
            // Every slot gets a custom Yellow, so slot 5 reads Yellow after the frame.
            material.Value.OverrideAllColors(Assets.Yellow);
            RoboMaterialSwatch swatch = material.Value.currentSwatch;
            Assert.Equal(Assets.Yellow, Assets.Texel(swatch, 5));

            // Each call returns true when it actually removed something, so clearing "Color 4" a
            // second time returns false.
            Assert.True(material.Value.ClearCustomRangeColorOverrides(1, 3));
            Assert.True(material.Value.ClearColorOverride("Color 4"));
            Assert.False(material.Value.ClearColorOverride("Color 4"));
            Assert.Equal((Color32)Host.DefaultColors[1], Assets.Texel(swatch, 1));
            // Slot 4 falls back to the definition's value for that slot, the Default theme's
            // colour 0, while slot 5 keeps its Yellow override.
            Assert.Equal((Color32)Host.DefaultColors[0], Assets.Read(swatch.id, 4));
            Assert.Equal(Assets.Yellow, Assets.Read(swatch.id, 5));

            Assert.True(material.Value.ClearAllColorOverrides());
            // With every override gone, slot 5 shows the definition's own slot colour.
            Assert.Equal((Color32)definition.colorSlots[5].Color, Assets.Texel(swatch, 5));
            material.Set(null);

            // A loaded material has no definition until it is first referenced.
            RoboMaterial loaded = new RoboMaterial();
            loaded.OverrideColor("Color 1", Assets.Yellow);
            // Clearing still reports true, but no swatch is created for a material that has never
            // been referenced.
            Assert.True(loaded.ClearAllColorOverrides());
            Assert.Null(loaded.currentSwatch);
        }

        [Fact]
        public void OverridesSetBeforeTheFirstReferenceApplyWhenReferenced()
        {
            RoboMaterial material = new RoboMaterial(Host.CreateDefinition("Stripes", "Default"));
            // RoboColor(3) is a themed colour pointing at theme index 3; it is only stored, and no
            // swatch exists yet.
            Assert.True(material.OverrideColor("Color 0", new RoboColor(3)));
            material.themeOverrideId = "Alt";
            Assert.Null(material.currentSwatch);

            // Going live applies the stored overrides: the material gets its own swatch, and slot
            // 0 shows the Alt theme's colour 3.
            SharedRef<RoboMaterial> live = Assets.Live(material);

            Assert.False(material.IsUsingDefaultSwatch());
            Assert.Equal((Color32)Host.AltColors[3], Assets.Texel(material.currentSwatch, 0));
            live.Set(null);
        }

        [Fact]
        public void NewDefinitionSyncsPatternAndTheme()
        {
            RoboMaterialDefinition first = Host.CreateDefinition("Stripes", "Default");
            RoboMaterialDefinition second = Host.CreateDefinition("Dots", "Alt");
            SharedRef<RoboMaterial> shared = Assets.Live(new RoboMaterial(first));
            SharedRef<RoboMaterial> owner = Assets.Live(new RoboMaterial(first));
            owner.Value.OverrideColor("Color 9", Assets.Yellow);

            // The shared material moves to the second definition's default swatch, while the owner
            // keeps its own swatch, which is repainted with the Alt colours and keeps its Color 9
            // override.
            shared.Value.currentDefinition = second;
            owner.Value.currentDefinition = second;

            Assert.Equal("Dots", shared.Value.currentPattern.name);
            Assert.Same(second.defaultMaterial.currentSwatch, shared.Value.currentSwatch);
            Assert.Equal("Dots", owner.Value.currentPattern.name);
            Assert.Equal((Color32)Host.AltColors[1], Assets.Texel(owner.Value.currentSwatch, 1));
            Assert.Equal(Assets.Yellow, Assets.Read(owner.Value.currentSwatch.id, 9));
            shared.Set(null);
            owner.Set(null);
        }

        [Fact]
        public void DefinitionColorChangesReachAnOwnedSwatchButOverridesWin()
        {
            RoboMaterialDefinition definition = Host.CreateDefinition("Stripes", "Default");
            SharedRef<RoboMaterial> material = Assets.Live(new RoboMaterial(definition));
            material.Value.OverrideColor("Color 6", Assets.Yellow);

            // The definition's slot changes reach the owned swatch, but only where no override
            // covers the slot: slot 6 stays Yellow and slot 7 takes the new colour.
            definition.SetColorSlotToThemeOverrideColor(6, Host.AltColors[0]);
            definition.SetColorSlotToThemeOverrideColor(7, Host.AltColors[0]);

            Assert.Equal(Assets.Yellow, Assets.Texel(material.Value.currentSwatch, 6));
            Assert.Equal((Color32)Host.AltColors[0], Assets.Read(material.Value.currentSwatch.id, 7));
            material.Set(null);
        }
    }
}
