/*
 * Asset that describes a mesh: its theme id, its pattern ids and whether it is skinned. The theme
 * and the pattern materials are looked up in MaterialDatabase by id and cached in non-serialized
 * fields. Those caches refresh only when forced or while still empty. Mesh analysis reads bone
 * weights to set the skinned flag and buckets vertex colors by their red channel.
 */
using System;
using UnityEngine;

namespace Robo.Materials
{
    [CreateAssetMenu(fileName = "RoboMeshMetadata", menuName = "Robo Materials/Robo Mesh Metadata", order = 10)]

    public class RoboMeshMetadata : ScriptableObject
    {
        #region Inspector

        [SerializeField, ThemeId] private string m_ThemeId = string.Empty;
        [SerializeField, PatternId] private string[] m_PatternIds = new string[0];

        [SerializeField] private Mesh m_Mesh = null;
        [SerializeField] private bool m_IsSkinnedMesh = false;

        #endregion // Inspector

        [NonSerialized] private ColorTheme m_CurrentTheme = null;
        [NonSerialized] private Material[] m_PatternMaterials = null;
        [NonSerialized] private RoboMaterial m_DefaultMaterial = null;

        public Mesh Mesh
        {
            get { return m_Mesh; }
        }

        public bool IsSkinned
        {
            get { return m_IsSkinnedMesh; }
        }

        public string[] PatternIds
        {
            get { return m_PatternIds; }
        }      

        #region Sync

        private void SyncPatterns(bool inbForce)
        {
            // Once filled, the cache is kept unless forced, and an id with no matching pattern
            // leaves a null entry. Array.Resize also creates the array on the first call.
            if (!inbForce && m_PatternMaterials != null)
                return;

            Array.Resize(ref m_PatternMaterials, m_PatternIds.Length);
            for(int i = 0; i < m_PatternMaterials.Length; ++i)
            {
                m_PatternMaterials[i] = MaterialDatabase.GetPattern(m_PatternIds[i]);
            }
        }

        private void SyncTheme(bool inbForce)
        {
            // An unknown or empty theme id leaves the cache null, so every unforced call repeats
            // the lookup.
            if (!inbForce && m_CurrentTheme != null)
            {
                return;
            }

            m_CurrentTheme = MaterialDatabase.GetTheme(m_ThemeId);
        }

        #endregion // Sync

        #region Mesh Analysis

        private bool TrySyncMesh()
        {
            // Without a mesh, this logs a warning and leaves the skinned flag as it was.
            if (!m_Mesh)
            {
                Debug.LogWarning("No mesh to analyze");
                return false;
            }

            AnalyzeMeshColorChannels(m_Mesh);
            m_IsSkinnedMesh = AnalyzeMeshSkinning(m_Mesh);
            return true;
        }

        private int CountUniqueColorChannels()
        {
            return 0;
        }
        
        private static int[] AnalyzeMeshColorChannels(Mesh inMesh)
        {
            Color32[] colors = inMesh.colors32;
            if (colors == null)
                return null;
            int[] indices = new int[10];
            for (int i = 0; i < indices.Length; ++i)
                indices[i] = 0;
            for (int i = 0, length = colors.Length; i < length; ++i)
            {
                int idx = GetColorIndex(colors[i].r / 255f);
                indices[idx]++;
            }
            return indices;
        }

        private static bool AnalyzeMeshSkinning(Mesh inMesh)
        {
            BoneWeight[] boneWeights = inMesh.boneWeights;
            if (boneWeights == null)
                return false;

            BoneWeight empty = new BoneWeight();
            for (int i = boneWeights.Length - 1; i >= 0; --i)
            {
                // Any vertex with a non-default bone weight marks the mesh as skinned, and a mesh
                // with no weights counts as not skinned.
                if (boneWeights[i] != empty)
                    return true;
            }
            return false;
        }

        #endregion // Mesh Analysis

        #region Indices

        private static int GetColorIndex(Color32 inColor)
        {
            return GetColorIndex(inColor.r / 255f);
        }

        private static int GetColorIndex(float inR)
        {
            // Red maps inversely onto ten buckets: r 1.0 gives 0, r 0.5 gives 5, and r 0.0 gives
            // 10, which is clamped to 9.
            return Mathf.Clamp(Mathf.RoundToInt(10f - inR * 10f), 0, 9);
        }

        #endregion // Indices
    }
}
