// Stand-in for Unity's value types (Color, Color32, Vector4) and Mathf, part of the plain Unity
// stand-in: only what the paint system calls.
using System;

namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float inR, float inG, float inB, float inA)
        {
            r = inR;
            g = inG;
            b = inB;
            a = inA;
        }

        public static Color clear
        {
            get { return new Color(0, 0, 0, 0); }
        }

        /// <summary>
        /// In this stub channels are compared exactly, unlike Unity, whose Color equality allows a
        /// tiny difference.
        /// </summary>
        public static bool operator ==(Color inA, Color inB)
        {
            return inA.r == inB.r && inA.g == inB.g && inA.b == inB.b && inA.a == inB.a;
        }

        public static bool operator !=(Color inA, Color inB)
        {
            return !(inA == inB);
        }

        public override bool Equals(object obj)
        {
            return obj is Color && this == (Color)obj;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(r, g, b, a);
        }

        public static implicit operator Color32(Color inColor)
        {
            return new Color32(ToByte(inColor.r), ToByte(inColor.g), ToByte(inColor.b), ToByte(inColor.a));
        }

        public static implicit operator Color(Color32 inColor)
        {
            return new Color(inColor.r / 255f, inColor.g / 255f, inColor.b / 255f, inColor.a / 255f);
        }

        /// <summary>
        /// In this stub channels print with default float formatting, while Unity prints three
        /// decimals.
        /// </summary>
        public override string ToString()
        {
            return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a);
        }

        private static byte ToByte(float inChannel)
        {
            return (byte)Math.Round(Math.Clamp(inChannel, 0f, 1f) * 255f);
        }
    }

    /// <summary>
    /// No equality operator of its own: comparisons go through Color.
    /// </summary>
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte inR, byte inG, byte inB, byte inA)
        {
            r = inR;
            g = inG;
            b = inB;
            a = inA;
        }

        public override string ToString()
        {
            return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a);
        }
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float inX, float inY, float inZ, float inW)
        {
            x = inX;
            y = inY;
            z = inZ;
            w = inW;
        }
    }

    public static class Mathf
    {
        public static int Abs(int inValue)
        {
            return Math.Abs(inValue);
        }

        public static int Clamp(int inValue, int inMin, int inMax)
        {
            return Math.Clamp(inValue, inMin, inMax);
        }

        public static int RoundToInt(float inValue)
        {
            return (int)Math.Round(inValue);
        }
    }
}
