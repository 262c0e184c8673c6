/*
 * Tests of ColorTheme and RoboColor. They cover which changes a theme reports to its listeners,
 * finding a colour's index within a small tolerance, and remapping arrays of slot indices and
 * colours with TryMatchColors. They also check RoboColor's equality, where a themed colour is
 * known by its theme index and a custom one by its colour, and how each resolves against a theme.
 */
using Robo.Example;
using UnityEngine;
using Xunit;

namespace Robo.Materials.Tests
{
    public class ThemeTests
    {
        [Fact]
        public void ThemeTellsListenersOfRealChangesOnly()
        {
            ColorTheme theme = Assets.NewTheme();
            Recorder recorder = new Recorder();
            theme.AddListener(recorder);

            // Setting colour 1 to the value it already has sends nothing, so only the real change
            // and the resync are recorded.
            theme.SetColor(1, Host.DefaultColors[1]);
            theme.SetColor(1, Host.AltColors[1]);
            theme.ResyncColors();
            // After RemoveListener, changes still apply to the theme but are no longer recorded.
            theme.RemoveListener(recorder);
            theme.SetColor(2, Host.AltColors[2]);
            theme.ResyncColors();

            Assert.Equal(new[] { "color 1", "all colors" }, recorder.Events);
            Assert.Equal(Host.AltColors[2], theme.colors[2]);
        }

        [Fact]
        public void FindColorIndexAllowsOneStepPerChannel()
        {
            ColorTheme theme = Assets.NewTheme();

            // The first colour lies within one step per channel of theme colour 1; the other two
            // are further off in some channel and find nothing.
            Assert.Equal(1, theme.FindColorIndex(new Color32(41, 159, 60, 255)));
            Assert.Equal(-1, theme.FindColorIndex(new Color32(42, 160, 60, 255)));
            Assert.Equal(-1, theme.FindColorIndex(new Color32(40, 160, 60, 253)));
        }

        [Fact]
        public void TryMatchColorsRemapsThemedSlotsAndUnlinksTheRest()
        {
            ColorTheme theme = Assets.NewTheme();
            Color32 custom = new Color32(1, 2, 3, 255);
            int[] indices = { 3, 0, -1, 2 };
            Color32[] colors = { new Color32(41, 161, 60, 255), custom, custom, Host.DefaultColors[2] };

            // Returns true because something changed: index 3 held a colour close to theme colour
            // 1, so it is remapped to 1 and snapped to that colour. Index 0 held a colour matching
            // no entry, so it is cut loose (-1), while the slots already at -1 or matching index 2
            // stay.
            Assert.True(ColorTheme.TryMatchColors(theme, indices, colors));
            Assert.Equal(new[] { 1, -1, -1, 2 }, indices);
            Assert.Equal(new Color32[] { Host.DefaultColors[1], custom, custom, Host.DefaultColors[2] }, colors);

            // Everything now matches, so nothing changes.
            Assert.False(ColorTheme.TryMatchColors(theme, new[] { 1, -1 }, new Color32[] { Host.DefaultColors[1], custom }));
        }

        [Fact]
        public void RoboColorComparesThemedByIndexAndCustomByColor()
        {
            Color32 red = Host.DefaultColors[0];
            RoboColor themed = new RoboColor(2, red);

            // Themed colours compare by index alone; their stored colours differ here.
            Assert.True(themed == new RoboColor(2, Host.AltColors[3]));
            Assert.True(themed != new RoboColor(1, red));
            Assert.True(new RoboColor(red) != new RoboColor(Host.AltColors[0]));
            // One-sided: the custom side compares colours, the themed side indices.
            Assert.True(new RoboColor(red) == themed);
            Assert.False(themed == new RoboColor(red));

            ColorTheme theme = Assets.NewTheme();
            // A themed colour resolves to the theme's entry at its index, ignoring the red it
            // carries, and a custom colour resolves to itself even with no theme.
            Assert.Equal(Host.DefaultColors[2], themed.Resolve(theme));
            Assert.Equal((Color)red, new RoboColor(red).Resolve(null));
        }
    }
}
