/*
 * Tests of material data: the database's lookups of themes, patterns and presets by id, round
 * trips through BeauData's Serializer for themes, definitions, materials and override data, how
 * RoboMaterialOverrideData copies, clones and compares, and the GUID parse of a built-in weight
 * material. The first test reaches into the private fields of the process-wide database by
 * reflection and resets its lazy state, then puts the original preset array back so the other
 * tests see the database unchanged.
 */
using System;
using System.Reflection;
using BeauData;
using Robo.Example;
using UnityEngine;
using Xunit;

namespace Robo.Materials.Tests
{
    public class DataTests
    {
        [Fact]
        public void DatabaseFindsThemesPatternsAndPresets()
        {
            // As before any other database call, with an empty slot among the theme presets.
            MaterialDatabase database = MaterialRuntime.instance.database;
            // The private preset array is kept so it can be restored once the lookups have run
            // over an array with a hole in it.
            FieldInfo presetsField = typeof(MaterialDatabase).GetField("m_ThemePresets", BindingFlags.NonPublic | BindingFlags.Instance);
            ColorThemePreset[] presets = (ColorThemePreset[])presetsField.GetValue(database);
            // Host.Fill sets the named private fields: a null slot goes between the two real
            // presets, and m_Initialized is cleared so the next database call builds its tables
            // again from this array.
            Host.Fill(database, "m_ThemePresets", new[] { presets[0], null, presets[1] }, "m_Initialized", false);
            // Clearing the static s_Instance as well puts the database back to its state before
            // first use, so the static accessors below start from scratch.
            typeof(MaterialDatabase).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Assert.Equal("Ports", MaterialDatabase.portAssigmentMaterial.name);

            Assert.Equal("Alt", MaterialDatabase.GetTheme("Alt").name);
            Assert.Equal("Dots", MaterialDatabase.GetPattern("Dots").name);
            Assert.Null(MaterialDatabase.GetTheme("Missing"));
            // An empty id finds no theme; it returns null rather than throwing.
            Assert.Null(MaterialDatabase.GetTheme(string.Empty));
            Assert.Null(MaterialDatabase.GetPattern("Missing"));
            Assert.Null(MaterialDatabase.GetPattern(null));
            // The id list keeps the array's shape: three slots give three ids, with null standing
            // in place for the empty slot.
            Assert.Equal(new[] { "Default", null, "Alt" }, MaterialDatabase.GetAllThemeIds());
            // The original presets go back before the remaining asserts and before any other test
            // reads the database.
            presetsField.SetValue(database, presets);
            Assert.Equal(new[] { "Stripes", "Dots" }, MaterialDatabase.GetAllPatternIds());
            Assert.Equal("Robot", MaterialDatabase.defaultPreset.name);
            Assert.Equal(Host.DefaultPaintThemeGUID, MaterialDatabase.DefaultPaintThemeGUID);
        }

        [Fact]
        public void ThemeAndDefinitionRoundTrip()
        {
            ColorTheme theme = MaterialDatabase.GetTheme("Alt");
            // Serializer.Write then Serializer.Read gives a fresh object built from the written
            // form.
            ColorTheme loadedTheme = Serializer.Read<ColorTheme>(Serializer.Write(theme));
            RoboMaterialDefinition definition = Host.CreateDefinition("Dots", "Alt");
            RoboMaterialDefinition loaded = Serializer.Read<RoboMaterialDefinition>(Serializer.Write(definition));

            Assert.Equal("Alt", loadedTheme.name);
            // The colour arrays are compared element by element.
            Assert.Equal(theme.colors, loadedTheme.colors);
            Assert.Equal(("Dots", "Alt"), (loaded.patternID, loaded.themeID));
            Assert.Equal(definition.colorSlots, loaded.colorSlots);
        }

        [Fact]
        public void OverridesRoundTripWithoutThemedColors()
        {
            RoboMaterial material = new RoboMaterial();
            // "Color 1" gets a themed override pointing at theme index 2, which also carries
            // Yellow; "Color 6" gets a plain custom Yellow.
            material.OverrideColor("Color 1", new RoboColor(2, Assets.Yellow));
            material.OverrideColor("Color 6", Assets.Yellow);
            material.themeOverrideId = "Alt";
            material.patternOverrideId = "Dots";

            RoboMaterial loaded = Serializer.Read<RoboMaterial>(Serializer.Write(material));
            RoboMaterialOverrideData data = new RoboMaterialOverrideData("Alt", "Dots", material.ColorOverrides);

            Assert.Equal(("Alt", "Dots"), (loaded.themeOverrideId, loaded.patternOverrideId));
            // The themed override comes back as name and index only, so its Yellow is not written
            // out; this is the "without themed colours" of the test's name.
            Assert.Equal(new RoboMaterial.ColorOverride("Color 1", 2), loaded.ColorOverrides[0]);
            // The custom override survives whole.
            Assert.Equal(material.ColorOverrides[1], loaded.ColorOverrides[1]);
            Assert.True(data.DataEquals(Serializer.Read<RoboMaterialOverrideData>(Serializer.Write(data))));
            // Reading an empty object still yields a non-null override collection.
            Assert.NotNull(Serializer.Read<RoboMaterialOverrideData>("{}").ColorOverrides);
        }

        [Fact]
        public void OverrideDataCopiesClonesAndCompares()
        {
            RoboMaterial material = new RoboMaterial();
            material.themeOverrideId = "Alt";
            RoboMaterialOverrideData data = new RoboMaterialOverrideData();
            // CopyValuesFrom takes the theme id and overrides from the material; with no overrides
            // the collection is empty rather than null.
            data.CopyValuesFrom(material);
            Assert.Equal("Alt", data.ThemeOverrideId);
            Assert.Empty(data.ColorOverrides);

            material.OverrideColor("Color 1", new RoboColor(2, Assets.Yellow));
            data.CopyValuesFrom(material);
            RoboMaterialOverrideData copy = new RoboMaterialOverrideData();
            copy.CopyValuesFrom(data);
            // Clone gives equal data with its own override collection, so editing the clone's
            // entries below leaves data untouched.
            RoboMaterialOverrideData clone = data.Clone();
            Assert.True(copy.DataEquals(data));
            Assert.True(clone.DataEquals(data));
            Assert.NotSame(data.ColorOverrides, clone.ColorOverrides);

            // A themed override compares by its index alone.
            clone.ColorOverrides[0] = new RoboMaterial.ColorOverride("Color 1", 2);
            Assert.True(clone.DataEquals(data));
            // Index 3 against the stored index 2 makes the two unequal.
            clone.ColorOverrides[0] = new RoboMaterial.ColorOverride("Color 1", 3);
            Assert.False(clone.DataEquals(data));
            copy.PatternOverrideId = "Dots";
            // A different pattern id alone is enough to break equality.
            Assert.False(copy.DataEquals(data));
            // A RoboMaterial never equals override data under DataEquals, even data copied from
            // that same material.
            Assert.False(data.DataEquals(material));

            RoboMaterialOverrideData none = new RoboMaterialOverrideData { ColorOverrides = null };
            // Two null override collections count as equal, but null against a new, empty
            // collection does not, so null and empty stay distinct.
            Assert.True(none.DataEquals(new RoboMaterialOverrideData { ColorOverrides = null }));
            Assert.False(none.DataEquals(new RoboMaterialOverrideData()));
        }

        [Fact]
        public void BuiltInWeightMaterialParsesItsGuid()
        {
            // Host.Create builds a data object named "Steel" whose private m_SerializableGuid
            // holds the default paint theme's GUID string; Guid must parse that same string.
            BuiltInWeightMaterialData weight = Host.Create<BuiltInWeightMaterialData>("Steel", "m_SerializableGuid", Host.DefaultPaintThemeGUID);

            Assert.Equal(new Guid(Host.DefaultPaintThemeGUID), weight.Guid);
        }
    }
}
