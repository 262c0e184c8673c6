/*
 * Asset, created from the Unity asset menu, that stores a display name, a pattern id, a mass
 * multiplier that defaults to 1, and a GUID kept as a string that is read-only in the inspector.
 */
using System;
using BeauData;
using BeauUtil;
using UnityEngine;

namespace Robo {
    [CreateAssetMenu(fileName = "BuiltInWeightMaterial", menuName = "Robo Materials/Built In Weight Material", order = 0)]

    [Serializable]
    public class BuiltInWeightMaterialData : ScriptableObject
    {
		#region Inspector

        [SerializeField] [Materials.PatternId] private string m_PatternId = null;
        [SerializeField] private string m_DisplayName = null;
        [SerializeField] private float m_MassMultiplier = 1.0f;
        [SerializeField, ReadOnly] private string m_SerializableGuid = null;

		#endregion // Inspector

        public string DisplayName
        {
            get { return m_DisplayName; }
        }

        public float MassMultiplier
        {
            get { return m_MassMultiplier; }
        }

        public string PatternID
        {
            get { return m_PatternId; }
        }

        public Guid Guid
        {
            // Parsed again on every read, and Guid.Parse throws when the stored string is null or
            // not in a GUID format.
            get { return Guid.Parse(m_SerializableGuid); }
        }
    }
}
