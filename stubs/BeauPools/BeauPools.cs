// Stand-in for the BeauPools library, which no registry here serves: a small working replacement
// written from its callers in src/ (an object pool that grows as needed).
using System;
using System.Collections.Generic;

namespace BeauPools
{
    public interface IPool<T> where T : class
    {
        T Alloc();
        void Free(T inElement);
        void Prewarm();
    }

    public interface IPooledObject<T> where T : class
    {
        void OnConstruct(IPool<T> inPool);
        void OnDestruct();
        void OnAlloc();
        void OnFree();
    }

    /// <summary>
    /// Keeps freed elements for reuse and constructs more when it runs out.
    /// </summary>
    public class DynamicPool<T> : IPool<T> where T : class
    {
        private readonly Stack<T> m_Free = new Stack<T>();
        private readonly int m_Capacity;
        private readonly Func<T> m_Constructor;
        private readonly bool m_Strict;

        /// <summary>
        /// A strict pool refuses an element that is freed twice.
        /// </summary>
        public DynamicPool(int inCapacity, Func<T> inConstructor, bool inbStrict)
        {
            m_Capacity = inCapacity;
            m_Constructor = inConstructor;
            m_Strict = inbStrict;
        }

        public T Alloc()
        {
            T element = m_Free.Count > 0 ? m_Free.Pop() : Construct();
            (element as IPooledObject<T>)?.OnAlloc();
            return element;
        }

        public void Free(T inElement)
        {
            if (m_Strict && m_Free.Contains(inElement))
                throw new InvalidOperationException("Element freed twice");

            (inElement as IPooledObject<T>)?.OnFree();
            m_Free.Push(inElement);
        }

        /// <summary>
        /// Constructs elements until the pool holds its capacity.
        /// </summary>
        public void Prewarm()
        {
            while (m_Free.Count < m_Capacity)
                m_Free.Push(Construct());
        }

        private T Construct()
        {
            T element = m_Constructor();
            (element as IPooledObject<T>)?.OnConstruct(this);
            return element;
        }
    }

    public static class Pool
    {
        public static Func<T> DefaultConstructor<T>() where T : class, new()
        {
            return () => new T();
        }

        public static void Prewarm<T>(IPool<T> inPool) where T : class
        {
            inPool.Prewarm();
        }

        /// <summary>
        /// Frees every element of the list, then clears it.
        /// </summary>
        public static void Free<T>(IPool<T> inPool, List<T> ioElements) where T : class
        {
            foreach (T element in ioElements)
                inPool.Free(element);
            ioElements.Clear();
        }
    }
}
