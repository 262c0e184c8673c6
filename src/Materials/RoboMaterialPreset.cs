/*
 * Asset, created from the Unity asset menu, that holds one RoboMaterialDefinition, and
 * FormerlySerializedAs lets Unity load it from data stored under the name material.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;


namespace Robo.Materials
{
    [CreateAssetMenu(fileName = "RoboMaterial", menuName = "Robo Materials/Robo Material", order = 0)]

    [Serializable]
    public class RoboMaterialPreset : ScriptableObject
    {
        [SerializeField, FormerlySerializedAs("material") ] private RoboMaterialDefinition m_Material;

        public RoboMaterialDefinition definition
        {
            get { return m_Material; }
        }
    }
}
