// Stand-in for the BeauData library, which no registry here serves: a small working replacement
// written from its callers in src/. Serializer writes objects to JSON text and reads them back.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace BeauData
{
    public interface ISerializedObject
    {
        void Serialize(Serializer ioSerializer);
    }

    public interface ISerializedVersion
    {
        ushort Version { get; }
    }

    public enum FieldOptions
    {
        None
    }

    /// <summary>
    /// Writes or reads one JSON object. Reading an absent key gives the default; an absent array
    /// reads as null.
    /// </summary>
    public sealed class Serializer
    {
        private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

        private readonly JsonObject m_Node;
        private readonly bool m_Reading;

        private Serializer(JsonObject inNode, bool inbReading)
        {
            m_Node = inNode;
            m_Reading = inbReading;
        }

        public bool IsReading
        {
            get { return m_Reading; }
        }

        #region Text

        public static string Write(ISerializedObject inObject)
        {
            return WriteNode(inObject).ToJsonString();
        }

        public static T Read<T>(string inText) where T : ISerializedObject, new()
        {
            return ReadNode<T>(JsonNode.Parse(inText));
        }

        private static JsonObject WriteNode<T>(T inObject) where T : ISerializedObject
        {
            JsonObject node = new JsonObject();
            inObject.Serialize(new Serializer(node, false));
            return node;
        }

        private static T ReadNode<T>(JsonNode inNode) where T : ISerializedObject, new()
        {
            T value = new T();
            value.Serialize(new Serializer(inNode.AsObject(), true));
            return value;
        }

        #endregion // Text

        #region Fields

        public void Serialize(string inKey, ref string ioValue, string inDefault = null)
        {
            Field(inKey, ref ioValue, inDefault);
        }

        public void Serialize(string inKey, ref int ioValue, int inDefault = 0)
        {
            Field(inKey, ref ioValue, inDefault);
        }

        public void Serialize(string inKey, ref bool ioValue, bool inDefault = false)
        {
            Field(inKey, ref ioValue, inDefault);
        }

        public void Serialize(string inKey, ref Color ioValue, Color inDefault = default(Color))
        {
            Field(inKey, ref ioValue, inDefault);
        }

        public void Array<T>(string inKey, ref T[] ioArray)
        {
            Field(inKey, ref ioArray, null);
        }

        public void ObjectArray<T>(string inKey, ref T[] ioArray) where T : ISerializedObject, new()
        {
            List<T> list = ioArray == null ? null : new List<T>(ioArray);
            ObjectArray(inKey, ref list);
            if (m_Reading)
                ioArray = list?.ToArray();
        }

        public void ObjectArray<T>(string inKey, ref List<T> ioList) where T : ISerializedObject, new()
        {
            if (!m_Reading)
            {
                JsonArray array = ioList == null ? null : new JsonArray();
                for (int i = 0; ioList != null && i < ioList.Count; ++i)
                    array.Add(WriteNode(ioList[i]));
                m_Node[inKey] = array;
                return;
            }

            ioList = null;
            if (m_Node.TryGetPropertyValue(inKey, out JsonNode node) && node != null)
            {
                ioList = new List<T>();
                foreach (JsonNode element in node.AsArray())
                    ioList.Add(ReadNode<T>(element));
            }
        }

        private void Field<T>(string inKey, ref T ioValue, T inDefault)
        {
            if (!m_Reading)
                m_Node[inKey] = JsonSerializer.SerializeToNode(ioValue, s_Options);
            else if (m_Node.TryGetPropertyValue(inKey, out JsonNode node))
                ioValue = node.Deserialize<T>(s_Options);
            else
                ioValue = inDefault;
        }

        #endregion // Fields
    }
}
