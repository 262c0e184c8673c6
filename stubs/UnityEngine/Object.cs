// Stand-in for Unity's object model (UnityEngine.Object, ScriptableObject, MonoBehaviour and
// Resources). Unity is a whole engine and is not rebuilt here: this is a plain stand-in that lets
// the paint system run, with the host (the example or the tests) playing the engine's part.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private bool m_Destroyed;

        public string name { get; set; }

        /// <summary>
        /// False for null or for an object that was destroyed.
        /// </summary>
        public static implicit operator bool(Object inObject)
        {
            return !ReferenceEquals(inObject, null) && !inObject.m_Destroyed;
        }

        public static void Destroy(Object inObject)
        {
            DestroyImmediate(inObject);
        }

        /// <summary>
        /// Marks the object destroyed and, as the engine does, sends OnDestroy to a behaviour.
        /// </summary>
        public static void DestroyImmediate(Object inObject)
        {
            if (!inObject)
                return;

            inObject.m_Destroyed = true;
            (inObject as MonoBehaviour)?.Send("OnDestroy");
        }
    }

    public class ScriptableObject : Object
    {
        // Every asset created, standing in for the project's loaded assets.
        internal static readonly List<ScriptableObject> s_Assets = new List<ScriptableObject>();

        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            T asset = new T();
            s_Assets.Add(asset);
            return asset;
        }
    }

    public class MonoBehaviour : Object
    {
        private bool m_Enabled;

        /// <summary>
        /// Enabling a behaviour sends it OnEnable, as the engine does.
        /// </summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;

                m_Enabled = value;
                if (m_Enabled && this)
                    Send("OnEnable");
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && this; }
        }

        // Calls the behaviour's own message method, public or private, if it has one.
        internal void Send(string inMessage)
        {
            MethodInfo method = GetType().GetMethod(inMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, null);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Stands for a Resources folder: the live asset of type T whose name is the path, or null.
        /// </summary>
        public static T Load<T>(string inPath) where T : Object
        {
            foreach (ScriptableObject asset in ScriptableObject.s_Assets)
            {
                if (asset is T match && match && match.name == inPath)
                    return match;
            }
            return null;
        }
    }

    public static class Debug
    {
        public static void LogWarning(object inMessage)
        {
            System.Console.WriteLine("Warning: " + inMessage);
        }
    }

    public static class Application
    {
        // The host runs the game, so it is always in play mode.
        public static bool isPlaying
        {
            get { return true; }
        }
    }
}
