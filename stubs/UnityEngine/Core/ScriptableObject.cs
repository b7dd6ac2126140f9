// Stand-in for UnityEngine.ScriptableObject, JsonUtility, SystemInfo and Gizmos (Unity engine; Unity can't
// run here). JsonUtility writes and reads the public and [SerializeField] fields, as Unity's does.
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(so, null);
            so.GetType().GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(so, null);
            return so;
        }
    }

    public static class JsonUtility
    {
        private static readonly BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Unity skips readonly fields and fields whose type is not marked [Serializable], but this
        /// check skips neither, so such fields are written and then set back through reflection.
        /// </summary>
        private static bool Serialized(FieldInfo f) => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        public static string ToJson(object obj) => obj == null ? "" : ToNode(obj).ToJsonString();

        private static JsonNode ToNode(object value)
        {
            if (value == null)
                return null;
            Type t = value.GetType();
            if (t.IsPrimitive || value is string || t.IsEnum)
                return JsonValue.Create(t.IsEnum ? Convert.ToInt32(value) : value);
            if (value is System.Collections.IList list)
            {
                JsonArray array = new JsonArray();
                foreach (object item in list)
                    array.Add(ToNode(item));
                return array;
            }
            JsonObject o = new JsonObject();
            foreach (FieldInfo f in t.GetFields(Fields))
                if (Serialized(f))
                    o[f.Name] = ToNode(f.GetValue(value));
            return o;
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            object obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
                return;
            JsonObject o = JsonNode.Parse(json) as JsonObject;
            foreach (FieldInfo f in objectToOverwrite.GetType().GetFields(Fields))
                if (Serialized(f) && o != null && o.TryGetPropertyValue(f.Name, out JsonNode node) && node != null)
                    f.SetValue(objectToOverwrite, FromNode(node, f.FieldType));
        }

        private static object FromNode(JsonNode node, Type type)
        {
            if (type.IsEnum)
                return Enum.ToObject(type, node.GetValue<int>());
            if (type.IsPrimitive || type == typeof(string))
                return node.Deserialize(type);
            if (type.IsArray && node is JsonArray array)
            {
                Array result = Array.CreateInstance(type.GetElementType(), array.Count);
                for (int i = 0; i < array.Count; i++)
                    result.SetValue(FromNode(array[i], type.GetElementType()), i);
                return result;
            }
            if (typeof(System.Collections.IList).IsAssignableFrom(type) && node is JsonArray items)
            {
                System.Collections.IList result = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (JsonNode item in items)
                    result.Add(FromNode(item, type.GetGenericArguments()[0]));
                return result;
            }
            object obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(node.ToJsonString(), obj);
            return obj;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These give fixed or rough text. graphicsDeviceName is always "none" and processorType is
        /// only a core count, where Unity reports the actual graphics device and processor names.
        /// </summary>
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType => Environment.ProcessorCount + " cores";
        public static string graphicsDeviceName => "none";
    }

    /// <summary>Editor drawing helpers: nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect)
        {
        }
    }
}
