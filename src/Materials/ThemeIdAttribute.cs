/*
 * Inspector property attribute that tags theme id fields and has a settable IsOverride flag.
 */
using UnityEngine;

namespace Robo.Materials {
    public sealed class ThemeIdAttribute : PropertyAttribute
    {
        public bool IsOverride { get; set; }
    }
}
