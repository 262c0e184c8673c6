// Stand-in for Unity's rendering types (Renderer, Material, MaterialPropertyBlock, Texture2D,
// Shader globals and Mesh). Unity's renderer is not rebuilt: these only keep the values the
// paint system sets, so that a host can read back what reached the renderers and the palette.
using System.Collections.Generic;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum FilterMode
    {
        Point,
        Bilinear
    }

    /// <summary>
    /// In this stub Material is built without arguments; Unity's Material needs a shader or another
    /// material.
    /// </summary>
    public class Material : Object
    {
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

        public void SetVector(string inName, Vector4 inValue)
        {
            m_Vectors[inName] = inValue;
        }

        public Vector4 GetVector(string inName)
        {
            m_Vectors.TryGetValue(inName, out Vector4 value);
            return value;
        }

        internal void CopyFrom(MaterialPropertyBlock inSource)
        {
            m_Vectors.Clear();
            foreach (KeyValuePair<string, Vector4> pair in inSource.m_Vectors)
                m_Vectors.Add(pair.Key, pair.Value);
        }
    }

    public class Renderer : Object
    {
        private readonly MaterialPropertyBlock m_Properties = new MaterialPropertyBlock();

        public Material sharedMaterial { get; set; }

        public void GetPropertyBlock(MaterialPropertyBlock outProperties)
        {
            outProperties.CopyFrom(m_Properties);
        }

        public void SetPropertyBlock(MaterialPropertyBlock inProperties)
        {
            m_Properties.CopyFrom(inProperties);
        }
    }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }

        /// <summary>
        /// Counts the uploads made by Apply.
        /// </summary>
        public uint updateCount { get; protected set; }
    }

    /// <summary>
    /// Keeps real 8-bit RGBA pixels; Apply stands for the upload to the GPU.
    /// </summary>
    public sealed class Texture2D : Texture
    {
        private readonly int m_Width;
        private readonly Color32[] m_Pixels;

        /// <summary>
        /// In this stub format and flags are ignored and pixels are always kept as 8-bit RGBA,
        /// unlike Unity, which stores the given format.
        /// </summary>
        public Texture2D(int inWidth, int inHeight, GraphicsFormat inFormat, TextureCreationFlags inFlags)
        {
            m_Width = inWidth;
            m_Pixels = new Color32[inWidth * inHeight];
        }

        public void SetPixel(int inX, int inY, Color inColor)
        {
            m_Pixels[inY * m_Width + inX] = inColor;
        }

        public void SetPixels32(int inX, int inY, int inBlockWidth, int inBlockHeight, Color32[] inColors)
        {
            for (int row = 0; row < inBlockHeight; ++row)
            {
                for (int column = 0; column < inBlockWidth; ++column)
                {
                    m_Pixels[(inY + row) * m_Width + inX + column] = inColors[row * inBlockWidth + column];
                }
            }
        }

        /// <summary>
        /// In this stub out-of-range coordinates are not clamped or repeated by wrapMode, unlike
        /// Unity.
        /// </summary>
        public Color GetPixel(int inX, int inY)
        {
            return m_Pixels[inY * m_Width + inX];
        }

        public void Apply()
        {
            ++updateCount;
        }
    }

    public static class Shader
    {
        private static readonly Dictionary<string, Texture> s_Textures = new Dictionary<string, Texture>();
        private static readonly Dictionary<string, Vector4> s_Vectors = new Dictionary<string, Vector4>();

        public static void SetGlobalTexture(string inName, Texture inValue)
        {
            s_Textures[inName] = inValue;
        }

        public static Texture GetGlobalTexture(string inName)
        {
            s_Textures.TryGetValue(inName, out Texture value);
            return value;
        }

        public static void SetGlobalVector(string inName, Vector4 inValue)
        {
            s_Vectors[inName] = inValue;
        }

        public static Vector4 GetGlobalVector(string inName)
        {
            s_Vectors.TryGetValue(inName, out Vector4 value);
            return value;
        }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// In this stub the getter returns the same array, while Unity's getter returns a copy.
        /// </summary>
        public Color32[] colors32 { get; set; }
        public BoneWeight[] boneWeights { get; set; }
    }

    /// <summary>
    /// In this stub only the first bone index and weight exist and are compared; Unity's BoneWeight
    /// has four of each.
    /// </summary>
    public struct BoneWeight
    {
        public int boneIndex0;
        public float weight0;

        public static bool operator ==(BoneWeight inA, BoneWeight inB)
        {
            return inA.boneIndex0 == inB.boneIndex0 && inA.weight0 == inB.weight0;
        }

        public static bool operator !=(BoneWeight inA, BoneWeight inB)
        {
            return !(inA == inB);
        }

        public override bool Equals(object obj)
        {
            return obj is BoneWeight && this == (BoneWeight)obj;
        }

        public override int GetHashCode()
        {
            return boneIndex0 ^ weight0.GetHashCode();
        }
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        R8G8B8A8_UNorm
    }

    public enum TextureCreationFlags
    {
        None
    }
}
