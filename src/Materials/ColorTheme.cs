/*
 * Named palette of 64 colors by default that serializes through BeauData and notifies registered
 * listeners when entries change. SetColor writes one entry and notifies only when the value
 * differs, and ResyncColors broadcasts a full refresh. FindColorIndex matches a color to an entry
 * within one byte per channel. TryMatchColors uses that match to remap parallel arrays of theme
 * indices and colors onto another theme.
 */
using BeauData;
using BeauUtil;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Robo.Materials
{
    [Serializable]
    public class ColorTheme : ISerializedObject, ISerializedVersion
    {
        #region Serialized Object
        
        [SerializeField] private string m_Name = null;
        [SerializeField] private Color[] m_Colors = new Color[64];
        
        /// <summary>
        /// Serialize does not write this list, so listeners exist only as runtime registrations.
        /// </summary>
        private List<IUpdateListener> m_Listeners = new List<IUpdateListener>(128);


        public string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public Color[] colors
        {
            get { return m_Colors;}
        }

        /// <summary>
        /// inIndex must lie within colors, and listeners are told only when the new color differs
        /// from the stored one.
        /// </summary>
        public void SetColor(int inIndex, Color inColor)
        {
            if (m_Colors[inIndex] != inColor)
            {
                m_Colors[inIndex] = inColor;
                InvokeColorChanged(inIndex, inColor);
            }
        }

        public void ResyncColors()
        {
            InvokeAllColorsChanged();
        }

        public int FindColorIndex(Color inColor)
        {
            Color32 current = inColor;

            // Channels are compared as bytes, and each may differ by one step at most:
            // (200,100,50,255) matches (201,99,50,255) but not (202,100,50,255). The first
            // matching entry wins, and -1 means no entry matched.
            const int maxOffset = 1;

            for (int i = 0; i < m_Colors.Length; ++i)
            {
                Color32 color = m_Colors[i];
                if ((Mathf.Abs(current.r - color.r) <= maxOffset)
                    && (Mathf.Abs(current.g - color.g) <= maxOffset)
                    && (Mathf.Abs(current.b - color.b) <= maxOffset)
                    && (Mathf.Abs(current.a - color.a) <= maxOffset))
                {
                    return i;
                }
            }

            return -1;
        }

        public void AddListener(IUpdateListener inListener)
        {
            m_Listeners.Add(inListener);
        }

        public void RemoveListener(IUpdateListener inListener)
        {
            m_Listeners.Remove(inListener);
        }

        internal void InvokeColorChanged(int inIndex, Color inColor) 
        {
            // The count is read once before the calls go out, so a listener added during a
            // notification is not called in this pass.
            for(int i = 0, length = m_Listeners.Count; i < length; ++i)
            {
                m_Listeners[i].OnColorChanged(inIndex, inColor);
            }
        }

        internal void InvokeAllColorsChanged() 
        {
            for(int i = 0, length = m_Listeners.Count; i < length; ++i)
            {
                m_Listeners[i].OnAllColorsChanged();
            }
        }

        ushort ISerializedVersion.Version { get { return 1; } }
        
        void ISerializedObject.Serialize(Serializer ioSerializer)
        {
            ioSerializer.Serialize("name", ref m_Name);
            ioSerializer.Array("colors", ref m_Colors);
        }

        #endregion // Serialized Object
        
        /// <summary>
        /// ioThemeIndices and ioColors are parallel, so entry i of each describes the same slot and
        /// ioColors needs at least as many entries. Example: index 3 holding (10,20,30,255) becomes
        /// index 7 with color (11,20,30,255) when that is entry 7 of the new theme.
        /// </summary>
        public static bool TryMatchColors(ColorTheme inNewTheme, int[] ioThemeIndices, Color32[] ioColors)
        {
            bool changed = false;
            for(int i = 0, length = ioThemeIndices.Length; i < length; ++i)
            {
                int themeIdx = ioThemeIndices[i];
                // A negative index marks a custom color, which is left untouched.
                if (themeIdx < 0)
                {
                    continue;
                }

                Color currentColor = ioColors[i];
                int swappedIndex = inNewTheme.FindColorIndex(currentColor);
                if (swappedIndex >= 0)
                {
                    Color swappedColor = inNewTheme.colors[swappedIndex];
                    ioThemeIndices[i] = swappedIndex;
                    ioColors[i] = swappedColor;
                    changed |= themeIdx != swappedIndex;
                    changed |= currentColor != swappedColor;
                }
                else
                {
                    // When the new theme has no close color, the slot becomes custom (-1) and
                    // keeps its current color, and this always counts as a change.
                    ioThemeIndices[i] = -1;
                    changed = true;
                }
            }

            return changed;
        }

        public interface IUpdateListener
        {
            void OnColorChanged(int inColorIndex, Color inColor);
            void OnAllColorsChanged();
        }
    }
}
