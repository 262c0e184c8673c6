// Stand-in for the BeauUtil library, which no registry here serves: a small working replacement
// written from its callers in src/ (references, reference counting, array and bit helpers).
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;

namespace BeauUtil
{
    public static class Ref
    {
        /// <summary>
        /// Replaces the value; true when it changed.
        /// </summary>
        public static bool Replace<T>(ref T ioValue, T inValue)
        {
            if (EqualityComparer<T>.Default.Equals(ioValue, inValue))
                return false;

            ioValue = inValue;
            return true;
        }
    }

    public interface IRefCounted
    {
        int ReferenceCount { get; set; }
        void OnReferenced();
        void OnReleased();
    }

    public static class RefCount
    {
        public static bool IsReferenced(IRefCounted inObject)
        {
            return inObject.ReferenceCount > 0;
        }
    }

    /// <summary>
    /// Holds one counted reference to a value.
    /// </summary>
    public struct SharedRef<T> where T : class, IRefCounted
    {
        private T m_Value;

        public T Value
        {
            get { return m_Value; }
        }

        /// <summary>
        /// References the new value first (OnReferenced when its count goes from 0 to 1), then
        /// releases the old one (OnReleased when its count goes from 1 to 0).
        /// </summary>
        public void Set(T inValue)
        {
            if (inValue != null && ++inValue.ReferenceCount == 1)
                inValue.OnReferenced();

            T previous = m_Value;
            m_Value = inValue;

            if (previous != null && --previous.ReferenceCount == 0)
                previous.OnReleased();
        }

        public static implicit operator T(SharedRef<T> inRef)
        {
            return inRef.m_Value;
        }

        public static bool operator ==(SharedRef<T> inRef, T inValue)
        {
            return inRef.m_Value == inValue;
        }

        public static bool operator !=(SharedRef<T> inRef, T inValue)
        {
            return inRef.m_Value != inValue;
        }

        public override bool Equals(object obj)
        {
            return obj is SharedRef<T> other ? other.m_Value == m_Value : obj == m_Value;
        }

        public override int GetHashCode()
        {
            return m_Value == null ? 0 : m_Value.GetHashCode();
        }
    }

    public static class ArrayUtils
    {
        public static void Add<T>(ref T[] ioArray, T inValue)
        {
            int length = ioArray == null ? 0 : ioArray.Length;
            Array.Resize(ref ioArray, length + 1);
            ioArray[length] = inValue;
        }

        /// <summary>
        /// Leaves an empty array; a null array stays null.
        /// </summary>
        public static void Clear<T>(ref T[] ioArray)
        {
            if (ioArray != null)
                ioArray = new T[0];
        }

        public static void RemoveAt<T>(ref T[] ioArray, int inIndex)
        {
            T[] result = new T[ioArray.Length - 1];
            Array.Copy(ioArray, 0, result, 0, inIndex);
            Array.Copy(ioArray, inIndex + 1, result, inIndex, result.Length - inIndex);
            ioArray = result;
        }
    }

    public static class Colors
    {
        public static bool Equals32(Color32 inA, Color32 inB)
        {
            return inA.r == inB.r && inA.g == inB.g && inA.b == inB.b && inA.a == inB.a;
        }
    }

    public static class Bits
    {
        /// <summary>
        /// The index of the bit when exactly one bit is set, else -1.
        /// </summary>
        public static int IndexOf(uint inBits)
        {
            if (inBits == 0 || (inBits & (inBits - 1)) != 0)
                return -1;

            return BitOperations.TrailingZeroCount(inBits);
        }
    }

    public sealed class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
