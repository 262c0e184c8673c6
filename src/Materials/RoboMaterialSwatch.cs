/*
 * Holds ten colors for a swatch, each either copied from a ColorTheme entry or set directly, and
 * tracks pending work in one 32-bit mask. The upper half flags colors whose theme value must be
 * re-read, and the lower half flags colors that must be uploaded. The first flag raised from a
 * clean mask registers the swatch with MaterialRuntime.UploadSwatchChanges. WriteChanges then
 * resolves theme colors and hands the array to the caller's upload delegate, and GetColor resolves
 * them early on demand.
 */
using System;
using BeauPools;
using BeauUtil;
using UnityEngine;

namespace Robo.Materials
{
    public sealed class RoboMaterialSwatch : ColorTheme.IUpdateListener, IPooledObject<RoboMaterialSwatch>
    {
        private const int INDEX_NOT_SET = -1;

        public const int ColorCount = 10;

        /// <summary>
        /// The theme flag for color i is bit 16 + i and its upload flag is bit i; for i = 3 these
        /// are 0x80000 and 0x8.
        /// </summary>
        private const uint ChangeThemeMask = 0xFFFF0000;
        private const uint ChangeThemeOffset = 0x10000;

        private const uint ChangeColorMask = 0xFFFF;
        private const uint ChangeColorOffset = 1;
        
        private readonly int[] m_ThemeIndices = new int[ColorCount];
        private readonly Color32[] m_Colors = new Color32[ColorCount];
        private ColorTheme m_SourceTheme;
        private int m_Id = INDEX_NOT_SET;
        private uint m_ChangedMask;

        public int id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        /// <summary>
        /// Pending theme flags are resolved first so the returned color is current. Passing true
        /// lets that resolution cancel the queued upload when no color actually changed.
        /// </summary>
        public Color32 GetColor(int inColorIndex)
        {
            if ((m_ChangedMask & ChangeThemeMask) != 0)
                SyncThemeColors(true);

            return m_Colors[inColorIndex];
        }

        /// <summary>
        /// Only records the binding; the color itself is fetched later in SyncThemeColors.
        /// </summary>
        public void SetThemeColor(int inColorIndex, int inThemeIndex)
        {
            ref int targetIndex = ref m_ThemeIndices[inColorIndex];
            if (targetIndex != inThemeIndex)
            {
                targetIndex = inThemeIndex;
                MarkChanged(ChangeThemeOffset << inColorIndex);
            }
        }

        public void SetCustomColor(int inColorIndex, Color32 inColor)
        {
            ref int targetIndex = ref m_ThemeIndices[inColorIndex];
            ref Color32 targetColor = ref m_Colors[inColorIndex];
            // Raises both flags, for example 0x40004 for index 2. The theme flag is cleared in
            // SyncThemeColors because the index is now INDEX_NOT_SET, and the upload flag stays.
            if (targetIndex != INDEX_NOT_SET || !Colors.Equals32(targetColor, inColor))
            {
                targetIndex = INDEX_NOT_SET;
                targetColor = inColor;
                MarkChanged((ChangeThemeOffset << inColorIndex) | (ChangeColorOffset << inColorIndex));
            }
        }

        public void SetColor(int inColorIndex, RoboColor inColor)
        {
            if (inColor.themeIndex >= 0)
                SetThemeColor(inColorIndex, inColor.themeIndex);
            else
                SetCustomColor(inColorIndex, inColor.color);
        }

        public ColorTheme theme
        {
            get { return m_SourceTheme; }
            set
            {
                if (m_SourceTheme != value)
                {
                    if (m_SourceTheme != null)
                        m_SourceTheme.RemoveListener(this);
                    m_SourceTheme = value;
                    if (m_SourceTheme != null)
                        m_SourceTheme.AddListener(this);
                    // Every color is re-read from the new theme; with a null theme the flags are
                    // simply cleared on the next sync.
                    MarkChanged(ChangeThemeMask);
                }
            }
        }

        void ColorTheme.IUpdateListener.OnAllColorsChanged()
        {
            MarkChanged(ChangeThemeMask);
        }

        void ColorTheme.IUpdateListener.OnColorChanged(int inColorIndex, Color inColor)
        {
            // Several colors may be bound to the same theme index, so all of them are flagged.
            for (int i = 0; i < ColorCount; ++i)
            {
                if (m_ThemeIndices[i] == inColorIndex)
                    MarkChanged(ChangeThemeOffset << i);
            }
        }

        private void SyncThemeColors(bool inbCanCancelUpload)
        {
            if ((m_ChangedMask & ChangeThemeMask) == 0)
                return;

            if (m_SourceTheme != null)
            {
                Color[] sourceThemeColors = m_SourceTheme.colors;

                for (int i = 0; i < ColorCount; ++i)
                {
                    uint mask = (ChangeThemeOffset << i);
                    // Skips colors without a pending theme flag, and colors whose index is unset
                    // or outside the theme's array.
                    if ((mask & m_ChangedMask) != mask)
                        continue;

                    int themeIndex = m_ThemeIndices[i];
                    if (themeIndex < 0 || themeIndex >= sourceThemeColors.Length)
                        continue;

                    Color currentSource = sourceThemeColors[themeIndex];
                    if (m_Colors[i] != currentSource)
                    {
                        m_Colors[i] = currentSource;
                        MarkChanged(ChangeColorOffset << i);
                    }
                }
            }

            // Theme flags are consumed here, with or without a theme, and only pending uploads
            // remain.
            m_ChangedMask &= ChangeColorMask;
            if (m_ChangedMask == 0 && inbCanCancelUpload)
                MaterialRuntime.CancelSwatchChanges(this);
        }

        public void WriteChanges(WriteChangesDelegate inUpload)
        {
            // False here because this call is already writing the changes.
            SyncThemeColors(false);
            WriteColors(inUpload);
        }

        private void WriteColors(WriteChangesDelegate inUpload)
        {
            uint updatedMask = (m_ChangedMask & ChangeColorMask);
            if (updatedMask != 0)
            {
                // The whole array is passed along with a single index that Bits.IndexOf derives
                // from the upload flags, and afterwards all upload flags are cleared.
                int updatedIdx = Bits.IndexOf(updatedMask);
                inUpload(m_Id, m_Colors, updatedIdx);
                m_ChangedMask &= ~ChangeColorMask;
            }
        }

        private void MarkChanged(uint inChangedMask)
        {
            // Registers only on a transition from a clean mask, so a swatch is queued once until
            // its flags are cleared.
            if (m_ChangedMask == 0)
                MaterialRuntime.UploadSwatchChanges(this);
            m_ChangedMask |= inChangedMask;
        }

        public void ApplyToPropertyBlock(MaterialPropertyBlock ioPropertyBlock)
        {
            // The property block carries only the UV that MaterialRuntime gives for this id, under
            // _RoboMaterialID.
            Vector4 swatchUv = MaterialRuntime.GetSwatchUV(m_Id);
            ioPropertyBlock.SetVector("_RoboMaterialID", swatchUv);
        }

        public bool IsActive()
        {
            return m_Id != INDEX_NOT_SET;
        }

        #region IPooledObject

        void IPooledObject<RoboMaterialSwatch>.OnConstruct(IPool<RoboMaterialSwatch> inPool)
        { }

        void IPooledObject<RoboMaterialSwatch>.OnDestruct()
        { }

        void IPooledObject<RoboMaterialSwatch>.OnAlloc()
        {
            // Every flag is set, so the first sync re-reads all bound colors and the next write
            // uploads.
            m_ChangedMask = uint.MaxValue;
        }

        void IPooledObject<RoboMaterialSwatch>.OnFree()
        {
            // Returns the swatch to an unbound, transparent, clean state; the mask is zeroed last.
            m_Id = INDEX_NOT_SET;

            if (m_SourceTheme != null)
            {
                m_SourceTheme.RemoveListener(this);
                m_SourceTheme = null;
            }
            
            for(int i = 0; i < ColorCount; ++i)
            {
                m_ThemeIndices[i] = INDEX_NOT_SET;
                m_Colors[i] = Color.clear;
            }

            m_ChangedMask = 0;
        }

        #endregion // IPooledObject
    
        public delegate void WriteChangesDelegate(int inId, Color32[] inColors, int inUpdatedIndex);
    }
}
