/*
 * Serializable set of material overrides: a theme id, a pattern id and a list of RoboMaterial
 * color overrides, all empty by default. It can be filled from a RoboMaterial or from another
 * instance, cloned into an independent list, and compared field by field with DataEquals. It is
 * read and written through BeauData.
 */
using System;
using BeauData;
using Robo.Materials;
using System.Linq;
using System.Collections.Generic;

namespace Robo
{
    [Serializable]
    public class RoboMaterialOverrideData : ISerializedObject, ISerializedVersion
    {
        private string m_ThemeOverrideId = string.Empty;
        private string m_PatternOverrideId = String.Empty;
        private List<RoboMaterial.ColorOverride> m_ColorOverrides = new List<RoboMaterial.ColorOverride>();

        public RoboMaterialOverrideData()
        {
            m_ColorOverrides = new List<RoboMaterial.ColorOverride>();
        }

        public RoboMaterialOverrideData(string themeOverrideId, string patternOverrideId, RoboMaterial.ColorOverride[] colorOverrides)
        {
            m_ThemeOverrideId = themeOverrideId;
            m_PatternOverrideId = patternOverrideId;
            m_ColorOverrides = new List<RoboMaterial.ColorOverride>();
            // The array is copied into a new list, and a null array makes AddRange throw.
            m_ColorOverrides.AddRange(colorOverrides);
        }

        public List<RoboMaterial.ColorOverride> ColorOverrides
        {
            get { return m_ColorOverrides; }
            // This property hands out and accepts the live list, which may be set to null. The
            // copy, clone and compare methods below all handle a null list.
            set { m_ColorOverrides = value; }
        }

        public string ThemeOverrideId
        {
            get { return m_ThemeOverrideId;}
            set{ m_ThemeOverrideId = value;}
        }

        public string PatternOverrideId
        {
            get { return m_PatternOverrideId; }
            set { m_PatternOverrideId = value; }
        }

        #region ISerializedObject

        public ushort Version {
            get { return 1; }
        }

        void ISerializedObject.Serialize(Serializer ioSerializer)
        {
            // The overrides are handled first and then the ids, which use string.Empty as their
            // default. A read that yields no list gets an empty one, so later AddRange calls have
            // a list to fill.
            ioSerializer.ObjectArray("colorOverrides", ref m_ColorOverrides);
            ioSerializer.Serialize("themeOverride", ref m_ThemeOverrideId, string.Empty);
            ioSerializer.Serialize("patternOverride", ref m_PatternOverrideId,string.Empty);
            if (ioSerializer.IsReading)
            {
                if (m_ColorOverrides == null)
                    m_ColorOverrides = new List<RoboMaterial.ColorOverride>();
            }
        }

        # region Custom
        
        /// <summary>
        /// Copies the values.
        /// </summary>
        public void CopyValuesFrom(RoboMaterial roboMaterial)
        {
            m_ThemeOverrideId = roboMaterial.themeOverrideId;
            m_PatternOverrideId = roboMaterial.patternOverrideId;

            // The existing list is cleared and refilled rather than replaced, so anyone holding
            // ColorOverrides sees the new entries. A null source list leaves it empty.
            if (m_ColorOverrides == null)
                m_ColorOverrides = new List<RoboMaterial.ColorOverride>();
            else
                m_ColorOverrides.Clear();
            if (roboMaterial.ColorOverrides != null)
                m_ColorOverrides.AddRange(roboMaterial.ColorOverrides);
        }

        public void CopyValuesFrom(RoboMaterialOverrideData roboMaterialOverrideData)
        {
            m_ThemeOverrideId = roboMaterialOverrideData.ThemeOverrideId;
            m_PatternOverrideId = roboMaterialOverrideData.PatternOverrideId;

            if (m_ColorOverrides == null)
                m_ColorOverrides = new List<RoboMaterial.ColorOverride>();
            else
                m_ColorOverrides.Clear();
            if (roboMaterialOverrideData.ColorOverrides != null)
                m_ColorOverrides.AddRange(roboMaterialOverrideData.ColorOverrides);
        }
        
        /// <summary>
        /// Clones the robot material.
        /// </summary>
        public RoboMaterialOverrideData Clone()
        {
            // The entries go into a fresh list, so later adds or removals on either list do not
            // affect the other, and a null list clones as empty.
            List<RoboMaterial.ColorOverride> newColorOverrides = new List<RoboMaterial.ColorOverride>();
            if (m_ColorOverrides != null)
                newColorOverrides.AddRange(m_ColorOverrides);

            return new RoboMaterialOverrideData(m_ThemeOverrideId, m_PatternOverrideId, newColorOverrides.ToArray());
        }
        
        /// <summary>
        /// Data equality.
        /// </summary>
        public bool DataEquals(object obj)
        {
            RoboMaterialOverrideData other = obj as RoboMaterialOverrideData;
            if (other != null)
            {
                // Ids are compared with ordinary string equality, so an empty id and a null id
                // differ.
                if (m_PatternOverrideId != other.m_PatternOverrideId)
                    return false;
                if (m_ThemeOverrideId != other.m_ThemeOverrideId)
                    return false;

                if(m_ColorOverrides == null || other.m_ColorOverrides == null)
                {
                    // Two null lists are equal, but one null list and one present list are not,
                    // even when the present one is empty.
                    if (m_ColorOverrides == other.m_ColorOverrides)
                        return true;
                    return false;
                }

                if (m_ColorOverrides.Count != other.m_ColorOverrides.Count)
                    return false;

                // Order matters here: the same overrides in a different order compare unequal, and
                // each pair is judged by ColorOverride.DataEquals.
                for (int i = 0; i < m_ColorOverrides.Count; i++)
                {
                    if (!m_ColorOverrides[i].DataEquals(other.m_ColorOverrides[i]))
                        return false;
                }
                return true;
            }
            // A null argument or any object of another type is never equal.
            return false;
        }
        #endregion // Custom
        #endregion // ISerializedObject


    }
}
