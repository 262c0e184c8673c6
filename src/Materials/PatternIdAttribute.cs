/*
 * Inspector property attribute that tags pattern id fields and has a settable IsOverride flag.
 */
using UnityEngine;

namespace Robo.Materials {
    public sealed class PatternIdAttribute : PropertyAttribute
    {
        public bool IsOverride { get; set; }
    }
}
