/*
 * Asset, created from the Unity asset menu, that wraps one serialized ColorTheme so a theme can be
 * stored as an asset.
 */
using System;
using UnityEngine;

namespace Robo.Materials
{
    [CreateAssetMenu(fileName="ColorTheme", menuName="Robo Materials/Color Theme", order=1)]

    [Serializable]
    public class ColorThemePreset : ScriptableObject
    {
        [SerializeField] private ColorTheme m_Theme = null;

        public ColorTheme theme
        {
            get { return m_Theme;}
        }
    }
}
