using BeauUtil;
using System;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif // UNITY_EDITOR
using UnityEngine;

namespace Robo.Materials
{
    [CreateAssetMenu(fileName = "MaterialDatabase", menuName = "Robo Materials/Material Database", order = 2)]

    public class MaterialDatabase : ScriptableObject
    {
        #region Inspector

        [SerializeField] Material[] m_PatternMaterials = null;

        [SerializeField, Space] ColorThemePreset[] m_ThemePresets = null;
        [SerializeField, Space] RoboMaterialPreset m_DefaultMaterialPreset = null;
        [SerializeField, ReadOnly] private string m_DefaultPaintThemeGUID = null;
        [SerializeField] Material m_PortAssignmentMaterial = null;

        #endregion // Inspector

        [NonSerialized]
        private readonly Dictionary<string, ColorTheme> m_Themes = new Dictionary<string, ColorTheme>();

        [NonSerialized]
        private bool m_Initialized;

        private static MaterialDatabase s_Instance;

        public static ColorTheme GetTheme(string inThemeID)
        {
            return instance?.GetThemeFromInstance(inThemeID);
        }

        private ColorTheme GetThemeFromInstance(string inThemeID)
        {
            if(string.IsNullOrEmpty(inThemeID))
            {
                return null;
            }
            
            m_Themes.TryGetValue(inThemeID, out ColorTheme theme);
            return theme;
        }

        internal void UpdateThemes()
        {
            m_Themes.Clear();

            for(int i = 0; i < m_ThemePresets.Length; ++i)
            {
                if (m_ThemePresets[i] != null && !m_Themes.ContainsKey(m_ThemePresets[i].theme.name))
                {
                    m_Themes.Add(m_ThemePresets[i].theme.name, m_ThemePresets[i].theme);
                }
            }
        }

        /// <summary>
        /// Color Themes
        /// </summary>
        public static string[] GetAllThemeIds()
        {
            MaterialDatabase instance = MaterialDatabase.instance;
            if (instance)
            {
                ColorThemePreset[] themePresets = instance.m_ThemePresets;
                string[] themeIds = new string[themePresets.Length];
                for (int i = 0; i < themePresets.Length; ++i)
                {
                    if(themePresets[i] != null)
                        themeIds[i] = themePresets[i].theme.name;
                }
                return themeIds;
            }

            return null;
        }
        
        /// <summary>
        /// Combined Mats
        /// </summary>
        public static Material GetPattern(string inPatternID)
        {
            return instance?.GetPatternFromInstance(inPatternID);
        }

        private Material GetPatternFromInstance(string patternID)
        {
            if (m_PatternMaterials == null || string.IsNullOrEmpty(patternID))
            {
                return null;
            }

            for (int i = 0; i < m_PatternMaterials.Length; ++i)
            {
                if (m_PatternMaterials[i] != null && m_PatternMaterials[i].name == patternID)
                {
                    return m_PatternMaterials[i];
                }
            }

            return null;
        }

        public static string[] GetAllPatternIds()
        {
            MaterialDatabase instance = MaterialDatabase.instance;
            if (instance)
            {
                Material[] patternMaterials = instance.m_PatternMaterials;
                string[] patternIds = new string[patternMaterials.Length];
                for (int i = 0; i < patternMaterials.Length; ++i)
                {
                    if (patternMaterials[i] != null)
                        patternIds[i] = patternMaterials[i].name;
                }
                return patternIds;
            }

            return null;
        }

        /// <summary>
        /// Port Assignment
        /// </summary>
        public static Material portAssigmentMaterial
        {
            get { return instance?.m_PortAssignmentMaterial; }
        }

        /// <summary>
        /// Instance handling
        /// </summary>
        internal static MaterialDatabase instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = MaterialRuntime.instance.database;
                    if (s_Instance)
                    {
                        s_Instance.Initialize();
                    }
                }
                return s_Instance;
            }
        }

        private void Initialize()
        {
            if (m_Initialized)
            {
                return;
            }

            UpdateThemes();

            m_Initialized = true;
        }

#if UNITY_EDITOR

        [MenuItem("Canvas/Material Database")]
        private static void EditMaterialDatabase()
        {
            Selection.activeObject = MaterialDatabase.instance;
        }
#endif // UNITY_EDITOR

        /// <summary>
        /// Preset Handling
        /// </summary>
        public static RoboMaterialPreset defaultPreset
        {
            get
            {
                if (MaterialDatabase.instance != null)
                    return MaterialDatabase.instance.m_DefaultMaterialPreset;

                return null;
            }
        }

        public static string DefaultPaintThemeGUID
        {
            get
            {
                if (MaterialDatabase.instance)
                    return MaterialDatabase.instance.m_DefaultPaintThemeGUID;

                return null;
            }
        }
    }
}
