/*
 * Serializable material description that holds a pattern id, a theme id and ten color slots by
 * default. Each slot either points at a theme entry or, with theme index -1, carries its own
 * color. The copy methods move pattern, theme and slot data from another definition, then notify
 * registered listeners once per slot and once more for all colors. Copying as an override bakes
 * each theme-indexed slot into a fixed color, using the source's theme looked up in
 * MaterialDatabase. Slot names resolve through a lazily built name map, and a default RoboMaterial
 * is created on first request and then cached.
 */
using BeauData;
using BeauUtil;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Robo.Materials
{
    [Serializable]
    public class RoboMaterialDefinition : ISerializedObject, ISerializedVersion
    {
        #region Constructors

        /// <summary>
        /// Constructs a new instance of the <see cref="RoboMaterialDefinition"/> class
        /// with no default attributes.
        /// </summary>
        public RoboMaterialDefinition() { }

        #endregion // Constructors

        #region Color Slots

        /// <summary>
        /// Slot data in which a ThemeIndex of -1 marks Color as a custom value rather than a theme
        /// reference. Serialize writes the name, enabled flag, theme index and color in that order.
        /// </summary>
        [Serializable]
        public struct ColorSlot : ISerializedObject, ISerializedVersion
        {
            public string Name;

            public bool Enabled;

            public int ThemeIndex;

            public Color Color;

            #region ISerializedObject

            ushort ISerializedVersion.Version { get { return 1; } }

            void ISerializedObject.Serialize(Serializer ioSerializer)
            {
                ioSerializer.Serialize("name", ref Name);
                ioSerializer.Serialize("enabled", ref Enabled);
                ioSerializer.Serialize("themeIndex", ref ThemeIndex);
                ioSerializer.Serialize("color", ref Color);
            }

            #endregion // ISerializedObject
        }

        /// <summary>
        /// Layout that is read only through the FormerlySerializedAs field below, and the BeauData
        /// Serialize never writes it.
        /// </summary>
        [Serializable]
        internal struct ColorSlotDEPRECATED
        {
            public int themeIndex;
            public bool useCustomColor;
        }
        #endregion // Color Slots

        #region Clone
        public RoboMaterialDefinition Clone()
        {
            // The new definition has no listeners yet, so the events raised by SetValuesFrom reach
            // nobody, and the slots are copied with their theme indices unchanged.
            RoboMaterialDefinition material = new RoboMaterialDefinition();
            material.SetValuesFrom(this,false);
            return material;
        }

        /// <summary>
        /// In this copy every slot is detached from its theme: a theme-indexed slot gets the source
        /// theme's color baked in, and all indices become -1.
        /// </summary>
        public RoboMaterialDefinition CloneAsOverride()
        {
            RoboMaterialDefinition material = new RoboMaterialDefinition();
            material.SetValuesFrom(this, true);
            return material;
        }
        #endregion // Clone

        #region Material Caching

        [NonSerialized]
        private RoboMaterial m_DefaultMaterial;

        public RoboMaterial defaultMaterial
        {
            get
            {
                // Created on first access and then kept; because the field is NonSerialized, a
                // loaded copy builds its own.
                if (m_DefaultMaterial == null)
                {
                    m_DefaultMaterial = RoboMaterial.CreateDefaultMaterial(this);
                }
                return m_DefaultMaterial;
            }
        }

        #endregion // Material Caching

        #region Colors
        [SerializeField, PatternId] internal string m_PatternID;
        [SerializeField, ThemeId] internal string m_ThemeID;

        /// <summary>
        /// FormerlySerializedAs lets Unity read data stored under m_ColorSlots and m_Colors into
        /// these arrays, while the BeauData Serialize writes only m_ColorData.
        /// </summary>
        [SerializeField, FormerlySerializedAs("m_ColorSlots")] internal ColorSlotDEPRECATED[] m_ColorSlotsDEPRECATED = new ColorSlotDEPRECATED[10];
        [SerializeField, FormerlySerializedAs("m_Colors")] internal Color[] m_ColorsDEPRECATED = new Color[10];
        [SerializeField] internal ColorSlot[] m_ColorData = new ColorSlot[10];

        [NonSerialized] private readonly List<IUpdateListener> m_Listeners = new List<IUpdateListener>(16);
        [NonSerialized] private readonly Dictionary<string, int> m_NameToSlotMap = new Dictionary<string, int>();

        public string patternID
        {
            get { return m_PatternID; }
            set
            {
                // Listeners hear of a pattern change only when the id differs, and setting themeID
                // below raises no event at all.
                if (m_PatternID != value)
                {
                    m_PatternID = value;
                    InvokePatternChanged(patternID);
                }
            }
        }

        public string themeID
        {
            get { return m_ThemeID; }
            set { m_ThemeID = value; }
        }

        //Accessor
        public ColorSlot[] colorSlots
        {
            get
            {
                return m_ColorData;
            }
        }
        public ushort Version { get { return 1; } }

        public void AddListener(IUpdateListener inListener)
        {
            m_Listeners.Add(inListener);
        }

        public void RemoveListener(IUpdateListener inListener)
        {
            m_Listeners.Remove(inListener);
        }

        internal void InvokePatternChanged(string inPatternId)
        {
            // Listeners are called in reverse order so that one which removes itself during its
            // callback does not cause another to be skipped.
            for (int i = m_Listeners.Count - 1; i >= 0; --i)
            {
                m_Listeners[i].OnPatternChanged(inPatternId);
            }
        }

        internal void InvokeThemeChanged(string inThemeId)
        {
            for (int i = m_Listeners.Count - 1; i >= 0; --i)
            {
                m_Listeners[i].OnThemeChanged(inThemeId);
            }
        }

        internal void InvokeAllColorsChanged()
        {
            for (int i = m_Listeners.Count - 1; i >= 0; --i)
            {
                m_Listeners[i].OnAllColorsChanged();
            }
        }

        internal void InvokeColorChanged(int inIndex, int inThemeIndex, Color inColor)
        {
            for (int i = m_Listeners.Count - 1; i >= 0; --i)
            {
                m_Listeners[i].OnColorChanged(inIndex, inThemeIndex, inColor);
            }
        }

        internal void InvokeResync()
        {
            for (int i = m_Listeners.Count - 1; i >= 0; --i)
            {
                m_Listeners[i].OnResync();
            }
        }
        #endregion // Colors

        #region Data Manipulation

        /// <summary>
        /// Sets color slot to theme override color
        /// </summary>
        public void SetColorSlotToThemeOverrideColor(int inColorIdx, Color inColor)
        {
            // Theme index -1 marks the slot, and tells listeners, that this is a custom color.
            m_ColorData[inColorIdx].ThemeIndex = -1;
            // An out-of-range index throws before any listener is told.
            m_ColorData[inColorIdx].Color = inColor;
            InvokeColorChanged(inColorIdx, -1, inColor);
        }

        /// <summary>
        /// Assigns value from specified material.
        /// </summary>
        public void SetValuesFrom(RoboMaterialDefinition inRoboMaterialDefinition, bool asOverride = true)
        {
            SetThemePatternValuesFrom(inRoboMaterialDefinition);
            SetColorValuesFrom(inRoboMaterialDefinition, asOverride);
        }

        public void SetThemePatternValuesFrom(RoboMaterialDefinition inRoboMaterialDefinition)
        {
            // Assigning patternID may already raise OnPatternChanged. Both events are then raised
            // again unconditionally, theme first, so listeners get OnPatternChanged once or twice.
            themeID = inRoboMaterialDefinition.themeID;
            patternID = inRoboMaterialDefinition.patternID;

            InvokeThemeChanged(themeID);
            InvokePatternChanged(patternID);
        }

        /// <summary>
        /// Sets color values, as an override by default, from another material definition
        /// </summary>
        public void SetColorValuesFrom(RoboMaterialDefinition inRoboMaterialDefinition, bool asOverride = true, int lowColorSlotBound = 0, int highColorSlotBoundInclusive = 9)
        {
            // always copy back overrides
            int highBound = Math.Min(inRoboMaterialDefinition.colorSlots.Length - 1, highColorSlotBoundInclusive);
            // Only the source's length caps the range, so this definition must have at least
            // highBound + 1 slots. Example: a source with 8 slots and the default bounds 0 to 9
            // copies slots 0 to 7 and leaves 8 and 9 as they were. Whole structs are copied,
            // including Name and Enabled.
            for (int nColorIdx = lowColorSlotBound; nColorIdx <= highBound; ++nColorIdx)
            {
                m_ColorData[nColorIdx] = inRoboMaterialDefinition.colorSlots[nColorIdx];
            }

            //if override, then assign custom colors to original override and remove color references back to theme ie set to -1.
            if (asOverride)
            {
                //get the theme for the none theme override colors
                ColorTheme sourceTheme = MaterialDatabase.GetTheme(inRoboMaterialDefinition.themeID);

                // The theme comes from the source's themeID, not this definition's, and it is null
                // when that id is empty or unknown, or when no database is available.
                for (int nColorIdx = lowColorSlotBound; nColorIdx <= highBound; ++nColorIdx)
                {
                    //for override everything back to std theme colors so it can resync with the structure
                    if (sourceTheme != null)
                    {
                        // A slot whose index lies outside the theme keeps its stored Color but is
                        // still set to -1 below, and so is every slot when the theme is missing.
                        if (m_ColorData[nColorIdx].ThemeIndex >= 0 && m_ColorData[nColorIdx].ThemeIndex < sourceTheme.colors.Length)
                            m_ColorData[nColorIdx].Color = sourceTheme.colors[m_ColorData[nColorIdx].ThemeIndex];
                    }

                    m_ColorData[nColorIdx].ThemeIndex = -1;
                }
            }

            //force update all on copied properties
            for (int nColorIdx = lowColorSlotBound; nColorIdx <= highBound; ++nColorIdx)
            {
                // Per-slot events go out first in ascending slot order, followed by one
                // OnAllColorsChanged.
                InvokeColorChanged(nColorIdx, m_ColorData[nColorIdx].ThemeIndex, m_ColorData[nColorIdx].Color);
            }
            InvokeAllColorsChanged();
        }

        /// <summary>
        /// Gets color slot index by name
        /// </summary>
        public int IndexOf(string inSlotName)
        {
            // Returns -1 for an unknown name, and a null name makes the dictionary lookup throw.
            ConstructSlotNameMap(false);

            int index;
            if (!m_NameToSlotMap.TryGetValue(inSlotName, out index))
            {
                index = -1;
            }
            return index;
        }

        /// <summary>
        /// The map is built once and reused, so renamed or newly copied slot names are seen only
        /// after ConstructSlotNameMap(true). If no slot has a name, the map stays empty and is
        /// rebuilt on every lookup.
        /// </summary>
        internal void ConstructSlotNameMap(bool inbForce)
        {
            // already built
            if (!inbForce && m_NameToSlotMap.Count != 0)
            {
                return;
            }

            m_NameToSlotMap.Clear();
            for (int i = 0; i < m_ColorData.Length; ++i)
            {
                // With duplicate names the last slot wins; a slot with no name is not mapped.
                if (m_ColorData[i].Name != null)
                    m_NameToSlotMap[m_ColorData[i].Name] = i;
            }
        }
        #endregion // Data Manipulation
        #region Serialization

        public void Serialize(Serializer ioSerializer)
        {
            // On this BeauData path the pattern id, theme id and slot objects are handled in that
            // order. Listeners, caches and the DEPRECATED arrays are not stored.
            ioSerializer.Serialize("patternID", ref m_PatternID);
            ioSerializer.Serialize("themeID", ref m_ThemeID);
            ioSerializer.ObjectArray("colorData", ref m_ColorData);
        }

        #endregion // Serialization

        #region Listeners

        /// <summary>
        /// These callbacks are raised by the copy and edit methods above. OnColorChanged carries
        /// the slot index, its theme index (-1 for custom) and the color the slot now holds.
        /// OnResync is raised only through InvokeResync.
        /// </summary>
        public interface IUpdateListener
        {
            void OnPatternChanged(string inPatternId);
            void OnThemeChanged(string inThemeId);
            void OnAllColorsChanged();
            void OnColorChanged(int inIndex, int inThemeIndex, Color inColor);
            void OnResync();
        }

        #endregion // Listeners
    }
}
