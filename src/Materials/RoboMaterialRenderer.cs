/*
 * Keeps a set of Unity renderers showing one RoboMaterial. Each renderer's sharedMaterial gets the
 * material's pattern, or an override material if one is set, and each renderer's property block
 * gets the material's swatch. On enable, or on SyncChanges, the serialized RoboMaterial is created
 * if needed, given its preset's definition and registered as current, which subscribes this
 * component as its update listener. Later pattern and swatch changes arrive through the listener
 * callbacks and are pushed to the same renderers. Destroying the component unsubscribes it and
 * drops the reference.
 */
using System;
using System.Collections.Generic;
using BeauData;
using BeauPools;
using BeauRoutine;
using BeauUtil;
using UnityEngine;

namespace Robo.Materials
{
    [ExecuteAlways]
    public class RoboMaterialRenderer : MonoBehaviour, RoboMaterial.IUpdateListener
    {
        /// <summary>
        /// One block is reused for every renderer in every instance. Each write first loads the
        /// renderer's own block with GetPropertyBlock, which replaces the block's contents, so
        /// values never carry over from one renderer to the next.
        /// </summary>
        static private MaterialPropertyBlock s_SharedPropertyBlock;

        [SerializeField] private Renderer[] m_Renderers = null;
        [SerializeField] private RoboMaterialPreset m_Preset = null;
        [SerializeField] private RoboMaterial m_RoboMaterial = null;

        private SharedRef<RoboMaterial> m_CurrentMaterial;
        /// <summary>
        /// While set, this material wins over the RoboMaterial's pattern in both SetMaterial and
        /// OnPatternChanged.
        /// </summary>
        [NonSerialized] private Material m_OverridePattern;

        #region Material

        public RoboMaterial roboMaterial
        {
            get { return m_CurrentMaterial; }
            set { SetMaterial(value); }
        }

        public IEnumerable<Renderer> renderers
        {
            get { return m_Renderers; }
        }

        public RoboMaterialPreset Preset
        {
            get { return m_Preset != null ? m_Preset : MaterialDatabase.defaultPreset; }
        }

        /// <summary>
        /// Only initializes when nothing is current, so re-enabling keeps a material that was
        /// assigned through the roboMaterial property.
        /// </summary>
        private void OnEnable()
        {
            if (m_CurrentMaterial == null)
                InitMaterial();
        }

        private void OnDestroy()
        {
            ClearMaterial();
        }

        private void InitMaterial()
        {
            if (m_RoboMaterial == null)
                m_RoboMaterial = new RoboMaterial();

            RoboMaterialPreset preset = m_Preset == null ? MaterialDatabase.defaultPreset : m_Preset;
            m_RoboMaterial.currentDefinition = preset.definition;

            SetMaterial(m_RoboMaterial);
        }

        /// <summary>
        /// Skipped while inactive, so edits to a disabled object wait for OnEnable. The preset's
        /// definition is reapplied before the RoboMaterial syncs its own changes.
        /// </summary>
        internal void SyncChanges()
        {
            if (!isActiveAndEnabled)
                return;

            InitMaterial();
            m_RoboMaterial.SyncChanges();
        }

        private void SetMaterial(RoboMaterial inMaterial)
        {
            // Assigning the current material again does nothing, so the renderers are not
            // rewritten.
            if (m_CurrentMaterial == inMaterial)
                return;

            if (m_CurrentMaterial != null)
                m_CurrentMaterial.Value.RemoveListener(this);

            m_CurrentMaterial.Set(inMaterial);
            // With no material there is nothing to listen to or apply; the renderers keep what
            // they show.
            if (m_CurrentMaterial == null)
                return;
            m_CurrentMaterial.Value.AddListener(this);

            if (s_SharedPropertyBlock == null)
                s_SharedPropertyBlock = new MaterialPropertyBlock();

            RoboMaterialSwatch swatch = m_CurrentMaterial.Value.currentSwatch;
            for (int i = m_Renderers.Length - 1; i >= 0; --i)
            {
                Renderer renderer = m_Renderers[i];
                renderer.sharedMaterial = m_OverridePattern ?? m_CurrentMaterial.Value.currentPattern;
                // Read, modify, write keeps any other properties already on the renderer's block
                // and changes only what the swatch writes.
                renderer.GetPropertyBlock(s_SharedPropertyBlock);
                swatch.ApplyToPropertyBlock(s_SharedPropertyBlock);
                renderer.SetPropertyBlock(s_SharedPropertyBlock);
            }
        }

        private void ClearMaterial()
        {
            if (m_CurrentMaterial == null)
                return;

            m_CurrentMaterial.Value.RemoveListener(this);
            m_CurrentMaterial.Set(null);
        }

        public void SetOverridePattern(Material inPattern)
        {
            if (m_OverridePattern == inPattern)
                return;

            m_OverridePattern = inPattern;
            // Clearing the override with no current material leaves the renderers on the old
            // override material.
            if (inPattern == null && m_CurrentMaterial != null)
            {
                SyncPattern(m_CurrentMaterial.Value.currentPattern);
            }
            else if (inPattern != null)
            {
                SyncPattern(m_OverridePattern);
            }
        }

        private void SyncPattern(Material inPattern)
        {
            for (int i = m_Renderers.Length - 1; i >= 0; --i)
            {
                m_Renderers[i].sharedMaterial = inPattern;
            }
        }

        public void ResetToPreset()
        {
            roboMaterial.currentDefinition = m_Preset != null ? m_Preset.definition : MaterialDatabase.defaultPreset.definition;
        }

        public bool HasReferenceTo(Renderer inRenderer)
        {
            foreach (Renderer renderer in m_Renderers)
            {
                if (renderer == inRenderer)
                    return true;
            }
            return false;
        }

        #endregion // Material

        #region Callbacks

        /// <summary>
        /// Ignored while an override is set, so the override stays on screen.
        /// </summary>
        void RoboMaterial.IUpdateListener.OnPatternChanged(Material inPattern)
        {
            if (m_OverridePattern != null)
                return;

            SyncPattern(inPattern);
        }

        /// <summary>
        /// Same block update as in SetMaterial, without touching sharedMaterial.
        /// </summary>
        void RoboMaterial.IUpdateListener.OnSwatchAssigned(RoboMaterialSwatch inSwatch)
        {
            if (s_SharedPropertyBlock == null)
                s_SharedPropertyBlock = new MaterialPropertyBlock();

            for (int i = m_Renderers.Length - 1; i >= 0; --i)
            {
                Renderer renderer = m_Renderers[i];
                renderer.GetPropertyBlock(s_SharedPropertyBlock);
                inSwatch.ApplyToPropertyBlock(s_SharedPropertyBlock);
                renderer.SetPropertyBlock(s_SharedPropertyBlock);
            }
        }

        #endregion // Callbacks
    }
}
