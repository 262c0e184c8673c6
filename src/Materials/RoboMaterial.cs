/*
 * Holds one material's customizations over a shared definition: an optional pattern id, an
 * optional theme id and named colour overrides, which are serialized, while the definition and
 * runtime state are not. Setup is driven by reference counting. The first reference subscribes to
 * the definition and then either shares the definition's default material, whose swatch is
 * reported as current, or takes a swatch of its own from MaterialRuntime; the last release undoes
 * this. Customizing a shared material moves it onto its own swatch, where colour overrides win
 * over the definition's slots. Changes made while unreferenced are only stored, and listeners hear
 * of pattern changes and swatch assignments, including those relayed from the shared default
 * material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BeauData;
using BeauUtil;

namespace Robo.Materials
{
    [Serializable]
    public class RoboMaterial : ISerializedObject, ISerializedVersion, RoboMaterialDefinition.IUpdateListener, RoboMaterial.IUpdateListener, IRefCounted
    {
        /// <summary>
        /// Listeners exist only at runtime and are not serialized.
        /// </summary>
        [NonSerialized] private readonly List<IUpdateListener> m_Listeners = new List<IUpdateListener>();

        // Public Data

        public RoboMaterial() { }

        public RoboMaterial(RoboMaterialDefinition inDefinition) : this(inDefinition, false) { }

        private RoboMaterial(RoboMaterialDefinition inDefinition, bool inbIsDefaultSwatch)
        {
            m_Definition = inDefinition;
            m_IsDefaultSwatch = inbIsDefaultSwatch;
        }

        /// <summary>
        /// Marking a default material makes ShouldUseDefaultSwatch false, so a default material
        /// always owns its swatch instead of trying to share the default material, which is itself.
        /// </summary>
        static public RoboMaterial CreateDefaultMaterial(RoboMaterialDefinition inDefinition)
        {
            return new RoboMaterial(inDefinition, true);
        }

        // Determines what to do based off of the current properties.
        public void SyncChanges()
        {
            // Pattern and theme are resolved first; a theme override can already make SyncTheme
            // take a swatch.
            SyncPattern(true);
            SyncTheme(true);

            // if customized, take ownership of a swatch
            if (m_Swatch == null && !ShouldUseDefaultSwatch())
            {
                // Ownership is only taken here once the material no longer qualifies for the
                // shared default swatch, for example after a colour override was added.
                RequireSwatchOwnership(true);
            }

            if (m_Swatch != null)
            {
                // -1 rewrites every slot, which also covers overrides removed since the last sync.
                SyncSwatch(-1);
            }
        }

        // Sets up initial variables.
        private void Initialize()
        {
            if (m_Definition == null)
            {
                // A material without a definition falls back to the database's default preset.
                m_Definition = MaterialDatabase.defaultPreset.definition;
            }
            m_Definition.AddListener(this);

            // Uncustomized materials share the definition's default material; no events are sent,
            // since setup runs from OnReferenced.
            if (ShouldUseDefaultSwatch())
            {
                SetOverrideMaterial(m_Definition.defaultMaterial, false);
            }
            else
            {
                // AcquireSwatch writes every slot before the theme is resolved below; SetTheme
                // then passes the resolved theme to the swatch.
                AcquireSwatch(false);
            }

            SyncPattern(false);
            SyncTheme(false);
        }

        private void Destroy()
        {
            // Release mirrors Initialize, and the definition listener is dropped last.
            DestroySwatch();
            ClearPattern();
            ClearTheme();
            ClearOverrideMaterial();
            m_Definition.RemoveListener(this);
        }

        #region Pattern

        // Runtime variables.

        [NonSerialized] private Material m_Pattern = null;

        // Pattern override id.
        [SerializeField, PatternId(IsOverride = true)] private string m_PatternOverrideId = string.Empty;

        // Pattern material.
        public Material currentPattern { get { return m_Pattern; } }

        // Pattern ID override.
        public string patternOverrideId
        {
            get { return m_PatternOverrideId; }
            set
            {
                // Re-resolves only when Ref.Replace reports a change and the material is
                // referenced; otherwise the id is just stored for the next Initialize.
                if (Ref.Replace(ref m_PatternOverrideId, value) && RefCount.IsReferenced(this))
                {
                    SyncPattern(true);
                }
            }
        }

        private Material EvaluatePattern()
        {
            string id = m_PatternOverrideId;
            // An empty override falls back to the definition's pattern id.
            if (string.IsNullOrEmpty(id))
            {
                id = m_Definition.patternID;
            }

            return MaterialDatabase.GetPattern(id);
        }

        private void SyncPattern(bool inbDispatchEvent)
        {
            SetPattern(EvaluatePattern(), inbDispatchEvent);
        }

        private bool SetPattern(Material inPattern, bool inbDispatchEvents)
        {
            // Returns false and sends nothing when the pattern is unchanged.
            if (m_Pattern == inPattern)
                return false;
            m_Pattern = inPattern;
            if (inbDispatchEvents)
            {
                InvokePatternChanged(m_Pattern);
            }
            return true;
        }

        private bool ClearPattern()
        {
            // Clearing does not notify listeners.
            if (m_Pattern == null)
                return false;
            m_Pattern = null;
            return true;
        }

        #endregion // Pattern

        #region Theme

        // Runtime variables.

        [NonSerialized] private ColorTheme m_Theme = null;

        // Theme override.
        [SerializeField, ThemeId(IsOverride = true)] private string m_ThemeOverrideId = string.Empty;

        // Current color theme.
        public ColorTheme currentColorTheme { get { return m_Theme; } }

        // Theme override.
        public string themeOverrideId
        {
            get { return m_ThemeOverrideId; }
            set
            {
                if (Ref.Replace(ref m_ThemeOverrideId, value) && RefCount.IsReferenced(this))
                {
                    SyncTheme(true);
                }
            }
        }

        private ColorTheme EvaluateTheme()
        {
            string id = m_ThemeOverrideId;
            if (string.IsNullOrEmpty(id))
            {
                id = m_Definition.themeID;
            }
            return MaterialDatabase.GetTheme(id);
        }

        /// <summary>
        /// The flag is passed on as the dispatch flag; a non-empty theme override also moves this
        /// material onto its own swatch.
        /// </summary>
        private void SyncTheme(bool inbSyncSwatch)
        {
            // a theme override requires this material to own its swatch.
            SetTheme(EvaluateTheme(), !string.IsNullOrEmpty(m_ThemeOverrideId), inbSyncSwatch);
        }

        private bool SetTheme(ColorTheme inTheme, bool inbCreateSwatch, bool inbDispatchEvents)
        {
            // When the theme is unchanged nothing else runs, including the ownership step.
            if (m_Theme == inTheme)
                return false;

            m_Theme = inTheme;

            if (inbCreateSwatch)
            {
                RequireSwatchOwnership(inbDispatchEvents);
            }

            // Only an owned swatch receives the theme; a shared one keeps the default material's
            // theme.
            if (m_Swatch != null)
            {
                m_Swatch.theme = m_Theme;
            }

            return true;
        }

        private bool ClearTheme()
        {
            if (m_Theme == null)
                return false;
            m_Theme = null;
            return true;
        }

        #endregion // Theme

        #region Colors

        // Color override.
        [SerializeField] private ColorOverride[] m_ColorOverrides = null;
        /// <summary>
        /// The setter stores the array without touching any swatch; SyncChanges applies it.
        /// </summary>
        public ColorOverride[] ColorOverrides {
            get { return this.m_ColorOverrides; }
            set { this.m_ColorOverrides = value; }
        }


        // Overrides a color by name.
        public bool OverrideColor(string inName, RoboColor inColor)
        {
            bool bChanged = false;

            // Names match case-insensitively, as in IndexOfOverride.
            int overrideIdx = IndexOfOverride(inName);
            // A name not yet overridden is added with its new colour already set, so it counts as
            // changed without the comparison below.
            if (overrideIdx < 0)
            {
                ArrayUtils.Add(ref m_ColorOverrides, new ColorOverride(inName, inColor));
                overrideIdx = m_ColorOverrides.Length - 1;
                bChanged = true;
            }

            // A ref to the array element, so the writes below change the stored override itself.
            ref ColorOverride @override = ref m_ColorOverrides[overrideIdx];
            if (bChanged || @override.themeIndex != inColor.themeIndex || @override.color != inColor.color)
            {
                bChanged = true;

                @override.themeIndex = inColor.themeIndex;
                @override.color = inColor.color;

                // Unreferenced materials only store the override; Initialize builds the swatch
                // from it later.
                bool bUpdateSwatch = RefCount.IsReferenced(this);
                int slotIndex = -1;
                if (bUpdateSwatch)
                {
                    // IndexOf gives -1 for names the definition has no slot for, and such
                    // overrides are stored without touching a swatch.
                    slotIndex = m_Definition.IndexOf(inName);
                }

                // if currently using a default swatch, generate new swatch
                if (bUpdateSwatch && slotIndex >= 0)
                {
                    // Example: the first OverrideColor("Color 2", c) on a referenced, shared
                    // material adds the entry, drops the default material, takes its own swatch
                    // with a full sync, then rewrites the slot of "Color 2".
                    RequireSwatchOwnership(true);
                    SyncSwatch(slotIndex);
                }
            }

            return bChanged;
        }

        // Overrides all custom colors with a single color
        public bool OverrideAllColors(Color inColor, int lowBoundIdx = 1, int highBoundIdx = 5)
        {
            bool bChanged = false;

            // Theme index -1 marks a custom colour, so each slot gets inColor directly rather than
            // a theme entry.
            RoboColor targetColor = new RoboColor(-1, inColor);

            // Bounds are inclusive, so the defaults touch "Color 1" to "Color 5"; a low bound
            // above the high bound changes nothing and returns false.
            for(int i = lowBoundIdx; i <= highBoundIdx; ++i)
            {
                bool recentChanged = OverrideColor("Color " + i, targetColor);
                if(recentChanged)
                {
                    // The result is true when any single name changed.
                    bChanged = recentChanged;
                }
            }

            return bChanged;
        }

        // Clears overrides over Custom Color 1-5
        public bool ClearCustomRangeColorOverrides(int lowBoundIdx = 1, int highBoundIdx = 5)
        {
            bool bChanged = false;

            // Uses the same inclusive bounds and names as OverrideAllColors and returns true if
            // any of those names had an override.
            for (int i = lowBoundIdx; i <= highBoundIdx; ++i)
            {
                bool recentChanged = ClearColorOverride("Color " + i);

                if(recentChanged)
                {
                    bChanged = recentChanged;
                }
            }

            return bChanged;
        }

        // Clears the color overrides.
        public bool ClearAllColorOverrides()
        {
            // True only when at least one override existed, so clearing a null or empty array
            // reports no change.
            bool bChanged = m_ColorOverrides != null && m_ColorOverrides.Length > 0;

            ArrayUtils.Clear(ref m_ColorOverrides);

            // Changes made while unreferenced are only stored, as in the setters above.
            if (bChanged && RefCount.IsReferenced(this))
            {
                // SyncChanges rewrites the whole swatch, so slots fall back to the definition.
                SyncChanges();
            }

            return bChanged;
        }

        // Clears the color override.
        public bool ClearColorOverride(string inName)
        {
            int overrideIdx = IndexOfOverride(inName);
            if (overrideIdx < 0)
            {
                return false;
            }

            // Only an owned swatch is updated; a material on the shared swatch has nothing of its
            // own to rewrite.
            bool bUpdateSwatch = RefCount.IsReferenced(this) && m_Swatch != null;
            int slotIndex = -1;
            if (bUpdateSwatch)
            {
                slotIndex = m_Definition.IndexOf(inName);
            }

            // The entry is removed before the sync below so the slot reads back from the
            // definition.
            ArrayUtils.RemoveAt(ref m_ColorOverrides, overrideIdx);

            if (bUpdateSwatch && slotIndex >= 0)
            {
                SyncSwatch(slotIndex);
            }

            return true;
        }

        // Determines the index of a named color in the color overrides.
        private int IndexOfOverride(string inName)
        {
            if (m_ColorOverrides != null)
            {
                for (int i = 0, length = m_ColorOverrides.Length; i < length; i++)
                {
                    // Ordinal and case-insensitive, so "color 3" matches "Color 3".
                    if (m_ColorOverrides[i].name.Equals(inName, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        #endregion // Colors

        #region Swatches

        // Stores the current swatch.
        [NonSerialized] private RoboMaterialSwatch m_Swatch = null;

        // Stores default swatch flag.
        [NonSerialized] private readonly bool m_IsDefaultSwatch = false;

        // Current swatch.
        public RoboMaterialSwatch currentSwatch { get { return m_OverrideMaterial != null ? m_OverrideMaterial.Value.currentSwatch : m_Swatch; } }

        // Checks if the default material's swatch is in use.
        public bool IsUsingDefaultSwatch()
        {
            // True while a shared default material is held, in which case currentSwatch is that
            // material's swatch.
            return m_OverrideMaterial != null;
        }

        // Determines if the default swatch should be used.
        private bool ShouldUseDefaultSwatch()
        {
            // Example: a non-default material with no colour overrides and an empty theme override
            // returns true; adding any override, or being a default material, gives false. The
            // pattern override plays no part.
            return !m_IsDefaultSwatch && (m_ColorOverrides == null || m_ColorOverrides.Length == 0) && string.IsNullOrEmpty(m_ThemeOverrideId);
        }

        private bool RequireSwatchOwnership(bool inbDispatchEvents)
        {
            // Ownership is only taken when a shared default material is actually dropped; if none
            // was held, nothing is acquired and false is returned.
            if (!ClearOverrideMaterial())
                return false;
            return AcquireSwatch(inbDispatchEvents);
        }

        // Creates a swatch.
        private bool AcquireSwatch(bool inbDispatchEvents)
        {
            // A new swatch is taken when none is held or IsActive reports false; otherwise the
            // existing one is kept and false is returned.
            if (m_Swatch == null || !m_Swatch.IsActive())
            {
                m_Swatch = MaterialRuntime.CreateSwatch();
                // The new swatch starts from a full write of every slot.
                SyncSwatch(-1);
                if (inbDispatchEvents)
                {
                    InvokeSwatchAssigned(m_Swatch);
                }
                return true;
            }
            return false;
        }

        // Whole sale swatch sync
        private void SyncSwatch(int inIndex)
        {
            // The theme is set first so that theme-indexed slots below resolve against it.
            m_Swatch.theme = m_Theme;

            if (inIndex == -1)
            {
                // Bit n marks slot n as filled by an override; overrides on slots 1 and 3 give
                // 0b1010, and the definition loop skips those slots.
                uint uSetMask = 0;

                // handle overrides
                if (m_ColorOverrides != null)
                {
                    // Walking backwards means that if two overrides name the same slot, the
                    // earlier entry is written last and wins.
                    for (int i = m_ColorOverrides.Length - 1; i >= 0; i--)
                    {
                        ref ColorOverride @override = ref m_ColorOverrides[i];

                        int slotIndex = m_Definition.IndexOf(@override.name);
                        if (slotIndex >= 0)
                        {
                            // A negative theme index means a literal colour; otherwise the swatch
                            // takes the colour from that theme entry.
                            if (@override.themeIndex < 0)
                            {
                                m_Swatch.SetCustomColor(slotIndex, @override.color);
                            }
                            else
                            {
                                m_Swatch.SetThemeColor(slotIndex, @override.themeIndex);
                            }

                            uSetMask |= 1U << slotIndex;
                        }
                    }
                }

                // handle definition
                for (int i = 0; i < RoboMaterialSwatch.ColorCount; ++i)
                {
                    if ((uSetMask & (1U << i)) != 0)
                        continue;

                    ref RoboMaterialDefinition.ColorSlot def = ref m_Definition.colorSlots[i];
                    // Disabled slots keep whatever the swatch already holds.
                    if (!def.Enabled)
                        continue;

                    if (def.ThemeIndex < 0)
                    {
                        m_Swatch.SetCustomColor(i, def.Color);
                    }
                    else
                    {
                        m_Swatch.SetThemeColor(i, def.ThemeIndex);
                    }
                }
            }
            else
            {
                // handle overrides
                if (m_ColorOverrides != null)
                {
                    // The first override found for the slot settles it; the definition is only
                    // consulted when none matches.
                    for (int i = m_ColorOverrides.Length - 1; i >= 0; i--)
                    {
                        ref ColorOverride @override = ref m_ColorOverrides[i];

                        int slotIndex = m_Definition.IndexOf(@override.name);
                        if (slotIndex == inIndex)
                        {
                            if (@override.themeIndex < 0)
                            {
                                m_Swatch.SetCustomColor(slotIndex, @override.color);
                            }
                            else
                            {
                                m_Swatch.SetThemeColor(slotIndex, @override.themeIndex);
                            }

                            return;
                        }
                    }
                }

                // handle definition
                {
                    // inIndex must be a valid index into colorSlots.
                    ref RoboMaterialDefinition.ColorSlot def = ref m_Definition.colorSlots[inIndex];
                    if (!def.Enabled)
                        return;
                    if (def.ThemeIndex < 0)
                    {
                        m_Swatch.SetCustomColor(inIndex, def.Color);
                    }
                    else
                    {
                        m_Swatch.SetThemeColor(inIndex, def.ThemeIndex);
                    }
                }
            }
        }

        // Destroys the current swatch.
        private void DestroySwatch()
        {
            if (m_Swatch != null)
            {
                // Returns the swatch to the runtime pool so its id can be reused.
                MaterialRuntime.DestroySwatch(m_Swatch);
                m_Swatch = null;
            }
        }

        #endregion // Swatches

        #region Definition / Override Model

        // Current Definition.
        [NonSerialized] private RoboMaterialDefinition m_Definition;

        // Current Definition.
        public RoboMaterialDefinition currentDefinition
        {
            get { return m_Definition; }
            set { SetDefinition(value, true); }
        }

        // Sets the current definition.
        private bool SetDefinition(RoboMaterialDefinition inDefinition, bool inbDispatchEvents)
        {
            // Returns false when the definition is unchanged.
            if (m_Definition == inDefinition)
                return false;

            // Subscriptions only exist while referenced, so the listener swap only happens in that
            // state.
            if (m_Definition != null && RefCount.IsReferenced(this))
            {
                m_Definition.RemoveListener(this);
            }

            m_Definition = inDefinition;

            // An unreferenced material just stores the definition; Initialize subscribes and syncs
            // later.
            if (RefCount.IsReferenced(this))
            {
                m_Definition.AddListener(this);
                SyncPattern(inbDispatchEvents);
                SyncTheme(inbDispatchEvents);

                // An owned swatch is rewritten for the new slots; otherwise the material moves to
                // the new definition's default material.
                if (m_Swatch != null)
                {
                    SyncSwatch(-1);
                }
                else
                {
                    SetOverrideMaterial(inDefinition.defaultMaterial, inbDispatchEvents);
                }
            }

            return true;
        }

        // Major Overrides

        // Stores the override material.
        [NonSerialized] private SharedRef<RoboMaterial> m_OverrideMaterial;

        private bool SetOverrideMaterial(RoboMaterial inMaterial, bool inbDispatchEvents)
        {
            // Returns false when the same material is already held.
            if (m_OverrideMaterial == inMaterial)
                return false;
            if (m_OverrideMaterial != null)
            {
                m_OverrideMaterial.Value.RemoveListener(this);
            }
            m_OverrideMaterial.Set(inMaterial);
            // Subscribing lets the shared material's swatch assignments be relayed through
            // OnSwatchAssigned.
            m_OverrideMaterial.Value.AddListener(this);
            // The material's own swatch is released because currentSwatch now comes from the
            // shared material.
            DestroySwatch();
            if (inbDispatchEvents)
            {
                // Listeners receive the shared material's swatch, which is the one they now draw
                // with.
                InvokeSwatchAssigned(m_OverrideMaterial.Value.m_Swatch);
            }
            return true;
        }

        private bool ClearOverrideMaterial()
        {
            // Returns false when nothing was shared, which RequireSwatchOwnership reads as having
            // nothing to give up.
            if (m_OverrideMaterial == null)
                return false;
            m_OverrideMaterial.Value.RemoveListener(this);
            m_OverrideMaterial.Set(null);
            return true;
        }

        #endregion // Definition / Override Model

        #region Update Listeners

        /// <summary>
        /// RoboMaterial implements this itself to hear from the default material it shares.
        /// </summary>
        public interface IUpdateListener
        {
            // When the pattern changes
            void OnPatternChanged(Material inPattern);
            // When the swatch changes
            void OnSwatchAssigned(RoboMaterialSwatch inSwatch);
        }

        public void AddListener(IUpdateListener inListener)
        {
            m_Listeners.Add(inListener);
        }

        public void RemoveListener(IUpdateListener inListener)
        {
            m_Listeners.Remove(inListener);
        }

        private void InvokeSwatchAssigned(RoboMaterialSwatch inSwatch)
        {
            // The count is read once, so listeners added during dispatch are not called in that
            // pass.
            for (int i = 0, length = m_Listeners.Count; i < length; i++)
            {
                m_Listeners[i].OnSwatchAssigned(inSwatch);
            }
        }

        private void InvokePatternChanged(Material inPattern)
        {
            for (int i = 0, length = m_Listeners.Count; i < length; i++)
            {
                m_Listeners[i].OnPatternChanged(inPattern);
            }
        }

        #endregion // Update Listeners

        // Serialization

        [Serializable]
        public struct ColorOverride : ISerializedObject, ISerializedVersion
        {
            public string name;
            /// <summary>
            /// -1 means a literal colour held in color; 0 or above picks an entry of the current
            /// theme.
            /// </summary>
            public int themeIndex;
            public Color color;

            public ColorOverride(string inName, int inThemeIndex)
            {
                name = inName;
                themeIndex = inThemeIndex;
                color = Color.clear;
            }

            public ColorOverride(string inName, Color inColor)
            {
                name = inName;
                themeIndex = -1;
                color = inColor;
            }

            public ColorOverride(string inName, RoboColor inColor)
            {
                name = inName;
                themeIndex = inColor.themeIndex;
                color = inColor.color;
            }

            /// <summary>
            /// Only the field that matters for the kind is compared: two theme entries with index 2
            /// are equal whatever their color, while two custom entries compare colors.
            /// </summary>
            public bool DataEquals(object obj)
            {
                if (obj is ColorOverride)
                {
                    ColorOverride o = (ColorOverride)obj;
                    if (name != o.name) return false;
                    if (themeIndex >= 0)
                    {
                        if (themeIndex != o.themeIndex) return false;
                    }
                    else
                    {
                        if (color != o.color) return false;
                    }
                    return true;
                }
                return false;
            }

            #region ISerializedObject
            ushort ISerializedVersion.Version { get { return 1; } }
            void ISerializedObject.Serialize(Serializer ioSerializer)
            {
                ioSerializer.Serialize("name", ref name);
                // -1 is the default, so only custom entries write a colour; theme entries are read
                // back without one.
                ioSerializer.Serialize("themeIndex", ref themeIndex, -1);
                if (themeIndex == -1)
                {
                    ioSerializer.Serialize("customColor", ref color);
                }
            }
            #endregion // ISerializedObject
        }

        // Reference counting
        [NonSerialized] private int m_RefCount;
        int IRefCounted.ReferenceCount { get { return m_RefCount; } set { m_RefCount = value; } }

        // Initializes when first referenced.
        void IRefCounted.OnReferenced() { Initialize(); }

        // Deinitializes when last referenced.
        void IRefCounted.OnReleased() { Destroy(); }

        #region ISerializedObject
        ushort ISerializedVersion.Version { get { return 1; } }
        /// <summary>
        /// Only the customizations are written; the definition, pattern, theme and swatch are
        /// runtime state and are not.
        /// </summary>
        void ISerializedObject.Serialize(Serializer ioSerializer)
        {
            // Material definition customizations.
            ioSerializer.ObjectArray("colorOverrides", ref m_ColorOverrides);
            ioSerializer.Serialize("themeOverride", ref m_ThemeOverrideId, string.Empty);
            ioSerializer.Serialize("patternOverride", ref m_PatternOverrideId, string.Empty);
        }
        #endregion // ISerializedObject

        #region RoboMaterialDefinition.IUpdateListener

        void RoboMaterialDefinition.IUpdateListener.OnPatternChanged(string inPatternId)
        {
            // if our own pattern id overrides has been specified, we should skip this
            if (!string.IsNullOrEmpty(m_PatternOverrideId))
            {
                return;
            }

            // Resolves the pattern again and notifies listeners if it changed.
            SyncPattern(true);
        }

        void RoboMaterialDefinition.IUpdateListener.OnThemeChanged(string inThemeId)
        {
            // if our own theme id overrides has been specified, we should skip this
            if (!string.IsNullOrEmpty(m_ThemeOverrideId))
            {
                return;
            }

            SyncTheme(true);
        }

        void RoboMaterialDefinition.IUpdateListener.OnAllColorsChanged()
        {
            // if we have a swatch, resync it
            if (m_Swatch != null)
            {
                SyncSwatch(-1);
            }
        }

        /// <summary>
        /// The passed values are ignored: the slot is re-read by index, so an override on it still
        /// takes precedence.
        /// </summary>
        void RoboMaterialDefinition.IUpdateListener.OnColorChanged(int inIndex, int inThemeIndex, Color inColor)
        {
            // if we have a swatch, update it
            if (m_Swatch != null)
            {
                SyncSwatch(inIndex);
            }
        }

        /// <summary>
        /// Runs the pattern, theme and full swatch steps that the single-change handlers run
        /// separately.
        /// </summary>
        void RoboMaterialDefinition.IUpdateListener.OnResync()
        {
            // if our own pattern id overrides has been specified, we should skip this
            if (string.IsNullOrEmpty(m_PatternOverrideId))
            {
                SyncPattern(true);
            }

            // if our own theme id overrides has been specified, we should skip this
            if (string.IsNullOrEmpty(m_ThemeOverrideId))
            {
                SyncTheme(true);
            }

            // if we have a swatch, resync it
            if (m_Swatch != null)
            {
                SyncSwatch(-1);
            }
        }

        #endregion // RoboMaterialDefinition.IUpdateListener

        #region RoboMaterial.IUpdateListener

        /// <summary>
        /// Pattern changes of the shared material are not relayed; this material follows the
        /// pattern events of its own definition.
        /// </summary>
        void IUpdateListener.OnPatternChanged(Material inMaterial)
        {
        }

        /// <summary>
        /// Relays a new swatch of the shared default material to this material's own listeners.
        /// </summary>
        void IUpdateListener.OnSwatchAssigned(RoboMaterialSwatch inSwatch)
        {
            InvokeSwatchAssigned(inSwatch);
        }

        #endregion // RoboMaterial.IUpdateListener
    }
}
