/*
 * Tests of MaterialRuntime's palette: how swatch ids are handed out, the queued upload of swatch
 * colours into the shared palette texture, the UV and shader globals that let shaders find a
 * swatch, and how each slot resolves from either a theme index or a custom colour. Changes reach
 * the texture only at the next Routine.RunFrame, which the tests observe through
 * Palette.updateCount and texel reads. Each test destroys the swatches it creates, so their ids
 * are free again for later tests.
 */
using BeauRoutine;
using Robo.Example;
using UnityEngine;
using Xunit;

namespace Robo.Materials.Tests
{
    public class PaletteTests
    {
        [Fact]
        public void SwatchesTakeTheLowestFreeId()
        {
            RoboMaterialSwatch first = MaterialRuntime.CreateSwatch();
            RoboMaterialSwatch second = MaterialRuntime.CreateSwatch();
            RoboMaterialSwatch third = MaterialRuntime.CreateSwatch();
            int freedId = second.id;

            // Destroying the middle swatch frees its id, and the next CreateSwatch takes that
            // lowest free id rather than a new, higher one.
            MaterialRuntime.DestroySwatch(second);
            RoboMaterialSwatch reused = MaterialRuntime.CreateSwatch();

            Assert.True(first.id < freedId && freedId < third.id);
            Assert.Equal(freedId, reused.id);
            MaterialRuntime.DestroySwatch(first);
            MaterialRuntime.DestroySwatch(third);
            MaterialRuntime.DestroySwatch(reused);
        }

        [Fact]
        public void QueuedSwatchesReachThePaletteAtTheNextFrameInOneUpload()
        {
            Color32 first = new Color32(11, 12, 13, 255);
            Color32 second = new Color32(21, 22, 23, 255);
            RoboMaterialSwatch a = MaterialRuntime.CreateSwatch();
            RoboMaterialSwatch b = MaterialRuntime.CreateSwatch();
            a.SetCustomColor(4, first);
            b.SetCustomColor(4, second);
            // The upload count is recorded so the tests can tell how many uploads the next frame
            // performs.
            uint uploads = Assets.Palette.updateCount;

            // Before the frame runs, the texel does not yet hold the queued colour.
            Assert.NotEqual(first, Assets.Read(a.id, 4));
            Routine.RunFrame();

            // Changes to both swatches go out together: updateCount rises by exactly one.
            Assert.Equal(uploads + 1, Assets.Palette.updateCount);
            Assert.Equal(first, Assets.Read(a.id, 4));
            Assert.Equal(second, Assets.Read(b.id, 4));
            MaterialRuntime.DestroySwatch(a);
            MaterialRuntime.DestroySwatch(b);
        }

        [Fact]
        public void PaletteIsPublishedToShaders()
        {
            const float texel = MaterialRuntime.PaletteTexelSize;

            // Swatch 205 maps to texel column 10, row 2 of the palette, with z and w left at zero.
            Assert.Equal(new Vector4(10 * texel, 2 * texel, 0, 0), MaterialRuntime.GetSwatchUV(205));
            Assert.Same(Assets.Palette, Shader.GetGlobalTexture("_RoboMaterialPalette"));
            // The global vector holds the texel size twice, followed by the texture's width and
            // height of 1024.
            Assert.Equal(new Vector4(texel, texel, 1024, 1024), Shader.GetGlobalVector("_RoboMaterialPalette_Texel"));
        }

        [Fact]
        public void SwatchResolvesThemedSlotsAndKeepsCustomOnes()
        {
            ColorTheme theme = Assets.NewTheme();
            Color32 custom = new Color32(5, 6, 7, 255);
            RoboMaterialSwatch swatch = MaterialRuntime.CreateSwatch();
            swatch.theme = theme;
            // Slots 0 and 3 follow theme index 1, while slot 1 holds its own colour.
            swatch.SetThemeColor(0, 1);
            swatch.SetThemeColor(3, 1);
            swatch.SetCustomColor(1, custom);
            Assert.Equal((Color32)Host.DefaultColors[1], Assets.Texel(swatch, 0));

            // Changing the theme's colour 1 updates both linked slots at the next frame; the
            // custom slot 1 is unchanged.
            theme.SetColor(1, Host.AltColors[1]);
            Assert.Equal((Color32)Host.AltColors[1], Assets.Texel(swatch, 0));
            Assert.Equal((Color32)Host.AltColors[1], Assets.Read(swatch.id, 3));
            Assert.Equal(custom, Assets.Read(swatch.id, 1));

            ColorTheme other = new ColorTheme();
            Host.AltColors.CopyTo(other.colors, 0);
            // The new theme's colour 1 is set to the custom value, so seeing it in slot 0 shows
            // that a theme swap re-resolves the linked slots.
            other.colors[1] = custom;
            swatch.theme = other;
            Assert.Equal(custom, Assets.Texel(swatch, 0));

            MaterialPropertyBlock properties = new MaterialPropertyBlock();
            // ApplyToPropertyBlock writes the swatch's UV under _RoboMaterialID, which is how a
            // renderer is pointed at the swatch.
            swatch.ApplyToPropertyBlock(properties);
            Assert.Equal(MaterialRuntime.GetSwatchUV(swatch.id), properties.GetVector("_RoboMaterialID"));
            MaterialRuntime.DestroySwatch(swatch);
        }

        [Fact]
        public void SwatchWithoutThemeKeepsUploadingChanges()
        {
            RoboMaterialSwatch swatch = MaterialRuntime.CreateSwatch();
            swatch.SetCustomColor(2, Host.DefaultColors[0]);
            Assert.Equal((Color32)Host.DefaultColors[0], Assets.Texel(swatch, 2));

            // Even with no theme, each custom change queues another upload.
            swatch.SetCustomColor(2, Host.AltColors[0]);

            Assert.Equal((Color32)Host.AltColors[0], Assets.Texel(swatch, 2));
            MaterialRuntime.DestroySwatch(swatch);
        }

        [Fact]
        public void OneChangedSlotWritesOneTexelAndSeveralWriteTheSwatch()
        {
            ColorTheme theme = Assets.NewTheme();
            RoboMaterialSwatch swatch = MaterialRuntime.CreateSwatch();
            swatch.theme = theme;
            swatch.SetThemeColor(6, 2);
            Routine.RunFrame();
            Color32 stale = new Color32(9, 9, 9, 9);
            // After the first upload, slot 5's texel is replaced behind the runtime's back, so any
            // later rewrite of that texel will show.
            Assets.Overwrite(swatch.id, 5, stale);

            theme.SetColor(2, Assets.Yellow);
            Assert.Equal(Assets.Yellow, Assets.Texel(swatch, 6));
            // A single changed slot rewrites only its own texel, so the stale value in slot 5
            // survives.
            Assert.Equal(stale, Assets.Read(swatch.id, 5));

            swatch.SetCustomColor(7, Assets.Yellow);
            swatch.SetCustomColor(8, Assets.Yellow);
            Assert.Equal(Assets.Yellow, Assets.Texel(swatch, 7));
            // Two slots changed in one frame rewrite the whole swatch, so slot 5 is restored.
            Assert.NotEqual(stale, Assets.Read(swatch.id, 5));
            MaterialRuntime.DestroySwatch(swatch);
        }

        [Fact]
        public void OnlyRealChangesQueueAnUpload()
        {
            ColorTheme theme = Assets.NewTheme();
            RoboMaterialSwatch swatch = MaterialRuntime.CreateSwatch();
            swatch.theme = theme;
            swatch.SetThemeColor(0, 2);
            swatch.SetCustomColor(1, Assets.Yellow);
            Routine.RunFrame();
            uint uploads = Assets.Palette.updateCount;

            // Setting the same theme index, the same custom colour and the same theme again queues
            // nothing, so the next frame makes no upload.
            swatch.SetThemeColor(0, 2);
            swatch.SetCustomColor(1, Assets.Yellow);
            swatch.theme = theme;
            Routine.RunFrame();
            Assert.Equal(uploads, Assets.Palette.updateCount);

            // A custom colour equal to the theme's value still unlinks the slot from the theme.
            swatch.SetCustomColor(0, Host.DefaultColors[2]);
            theme.SetColor(2, Assets.Yellow);
            // After the theme's colour 2 changes, slot 0 still holds its custom value.
            Assert.Equal((Color32)Host.DefaultColors[2], Assets.Texel(swatch, 0));
            MaterialRuntime.DestroySwatch(swatch);
        }
    }
}
