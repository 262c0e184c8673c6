/*
 * Tests of RoboMaterialDefinition: finding a slot by name, the events it sends to listeners, and
 * its ways of copying from another definition. SetValuesFrom copies ids and slots,
 * SetColorValuesFrom copies only an index range, and Clone keeps slots as they are, while
 * CloneAsOverride bakes each themed slot into its resolved colour with ThemeIndex -1. Recorder
 * notes each event in the order it arrives, so the tests can compare whole sequences.
 */
using System.Linq;
using Robo.Example;
using Xunit;

namespace Robo.Materials.Tests
{
    public class DefinitionTests
    {
        [Fact]
        public void DefinitionFindsSlotsAndTellsPatternChanges()
        {
            RoboMaterialDefinition definition = Host.CreateDefinition("Stripes", "Default");
            Recorder recorder = new Recorder();
            definition.AddListener(recorder);

            definition.patternID = "Dots";
            // Setting the same pattern a second time sends nothing, so only one "pattern Dots" is
            // recorded.
            definition.patternID = "Dots";

            Assert.Equal(3, definition.IndexOf("Color 3"));
            // The definition holds ten slots, 0 to 9, so there is no "Color 10" and IndexOf
            // returns -1.
            Assert.Equal(-1, definition.IndexOf("Color 10"));
            // A new definition's slots have no names yet.
            Assert.Equal(-1, new RoboMaterialDefinition().IndexOf("Color 1"));
            Assert.Equal(new[] { "pattern Dots" }, recorder.Events);
        }

        [Fact]
        public void SetValuesFromAsOverrideBakesThemeColors()
        {
            RoboMaterialDefinition source = Host.CreateDefinition("Dots", "Default");
            RoboMaterialDefinition copy = new RoboMaterialDefinition();
            Recorder recorder = new Recorder();
            copy.AddListener(recorder);

            // Copying into a fresh definition sets the pattern and theme ids, then copies every
            // slot with its theme colour baked in.
            copy.SetValuesFrom(source);

            Assert.Equal(("Dots", "Default"), (copy.patternID, copy.themeID));
            // Slot 1 loses its theme link (-1) but keeps the colour that theme index 1 had in the
            // Default theme.
            Assert.Equal(-1, copy.colorSlots[1].ThemeIndex);
            Assert.Equal(Host.DefaultColors[1], copy.colorSlots[1].Color);
            Assert.Equal(source.colorSlots[7], copy.colorSlots[7]);
            // The pattern setter and the explicit call both tell of the pattern.
            string[] expected = new[] { "pattern Dots", "theme Default", "pattern Dots" }.Concat(Enumerable.Range(0, 10).Select(i => "color " + i)).Append("all colors").ToArray();
            // The order is the setter's pattern event, the theme, the explicit pattern event, one
            // colour event for each slot from 0 to 9, and a closing "all colors".
            Assert.Equal(expected, recorder.Events);
        }

        [Fact]
        public void ColorValuesStayWithinTheSlotBoundsAndOnlyAnOverrideCloneBakesThem()
        {
            RoboMaterialDefinition source = Host.CreateDefinition("Dots", "Default");
            RoboMaterialDefinition copy = new RoboMaterialDefinition();
            Recorder recorder = new Recorder();
            copy.AddListener(recorder);

            // Only slots 2 and 3 are copied, so just two colour events and one "all colors"
            // follow.
            copy.SetColorValuesFrom(source, true, 2, 3);

            Assert.Equal(new[] { "color 2", "color 3", "all colors" }, recorder.Events);

            // Slots outside the range keep the unnamed state of a new definition.
            Assert.Null(copy.colorSlots[1].Name);
            Assert.Equal(Host.DefaultColors[3], copy.colorSlots[3].Color);
            Assert.Null(copy.colorSlots[4].Name);

            // Clone copies ids and slots unchanged, but into a new array.
            RoboMaterialDefinition clone = source.Clone();
            Assert.Equal(("Dots", "Default"), (clone.patternID, clone.themeID));
            Assert.Equal(source.colorSlots, clone.colorSlots);
            Assert.NotSame(source.colorSlots, clone.colorSlots);
            // Only CloneAsOverride cuts slot 1's link to the theme.
            Assert.Equal(-1, source.CloneAsOverride().colorSlots[1].ThemeIndex);

            // A slot given its own colour keeps it in an override clone.
            source.SetColorSlotToThemeOverrideColor(2, Host.AltColors[3]);
            Assert.Equal(Host.AltColors[3], source.CloneAsOverride().colorSlots[2].Color);
        }
    }
}
