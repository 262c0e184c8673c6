/*
 * Value type that pairs a theme slot index with a color, where index -1 means a custom color. The
 * constructors take the color from a theme when the index is in range, and Resolve reads the theme
 * again when the color is used.
 */
using BeauData;
using BeauUtil;
using System;
using UnityEngine;

namespace Robo.Materials
{
    /// <summary>
    /// Robo color, which may either refer to a color theme or a custom color.
    /// </summary>
    public struct RoboColor : IEquatable<RoboColor>
    {
        /// <summary>
        /// Index into the color theme.
        /// </summary>
        public readonly int themeIndex;
        
        /// <summary>
        /// Color used by the color slot.
        /// </summary>
        public readonly Color32 color;

        public RoboColor(ColorTheme inTheme, int inThemeIndex, Color32 inColor)
        {
            themeIndex = inThemeIndex;
            // An out-of-range index is still stored even though the color falls back to inColor,
            // so index 70 on a 64-color theme keeps 70.
            color = (inTheme != null && inThemeIndex >= 0 && inThemeIndex < inTheme.colors.Length) ? inTheme.colors[inThemeIndex] : inColor;
        }

        public RoboColor(ColorTheme inTheme, int inThemeIndex)
        {
            themeIndex = inThemeIndex;
            color = (inTheme != null && inThemeIndex >= 0 && inThemeIndex < inTheme.colors.Length) ? inTheme.colors[inThemeIndex] : Color.clear;
        }

        public RoboColor(int inThemeIndex)
        {
            themeIndex = inThemeIndex;
            color = Color.clear;
        }

        public RoboColor(Color32 inCustomColor)
        {
            themeIndex = -1;
            color = inCustomColor;
        }

        public RoboColor(int inThemeIndex, Color32 inColor)
        {
            themeIndex = inThemeIndex;
            color = inColor;
        }

        public bool Equals(RoboColor other)
        {
            // A themed value compares by index alone and ignores color. A custom value compares by
            // color alone and ignores the other value's index, so the result depends on which side
            // is themed.
            if (themeIndex != -1)
                return other.themeIndex == themeIndex;
            return Colors.Equals32(color, other.color);
        }

        public override bool Equals(object obj)
        {
            return obj is RoboColor && Equals((RoboColor)obj);
        }

        public static bool operator ==(RoboColor inA, RoboColor inB)
        {
            return inA.Equals(inB);
        }
        
        public static bool operator !=(RoboColor inA, RoboColor inB)
        {
            return !inA.Equals(inB);
        }
        
        public static implicit operator RoboColor(Color inColor)
        {
            // The Color is first converted to Color32, so channels are rounded to bytes and the
            // result is custom (-1).
            return new RoboColor(inColor);
        }
        
        public static implicit operator RoboColor(Color32 inColor)
        {
            return new RoboColor(inColor);
        }
        

        public Color Resolve(ColorTheme inTheme)
        {
            if (themeIndex != -1)
            {
                // There is no bounds or null check here, so a themed value needs a non-null theme
                // whose colors cover its index.
                return inTheme.colors[themeIndex];
            }

            return color;
        }
    }
}
