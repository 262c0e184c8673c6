#if UNITY_EDITOR
using UnityEditor;
#endif // UNITY_EDITOR

using FieldOptions = BeauData.FieldOptions;
using Ref = BeauUtil.Ref;
using UnityEngine;

namespace Robo.Materials {
    [CreateAssetMenu(menuName = "Robo Materials/Material Runtime Asset", fileName = "MaterialRuntimeAsset", order = 3)]
    public sealed class MaterialRuntimeAsset : ScriptableObject {
        [SerializeField] private MaterialDatabase m_Database;
        public MaterialDatabase database { get { return this.m_Database; } }
    }
}
