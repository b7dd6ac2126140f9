/*
 * Converts objects to and from JSON strings that record their runtime type. Each object is written
 * with Unity's JsonUtility and wrapped together with its type's full name. Reading reverses this
 * by creating an instance of that type and overwriting its fields from the inner JSON. The list
 * overloads apply the single-item versions to each element.
 */
using System;
using System.Collections.Generic;


namespace EPOOutline
{
    public static class SerializationUtility
    {
        [Serializable]
        class SerializedData
        {
            public string Type;
            public string Data;

            public SerializedData(object obj)
            {
                Type = obj.GetType().FullName;
                Data = UnityEngine.JsonUtility.ToJson(obj);
            }
        }

        public static List<string> Serialize<T>(List<T> objects)
        {
            var serializedObjects = new List<string>();

            foreach (var item in objects)
                serializedObjects.Add(Serialize(item));

            return serializedObjects;
        }

        public static string Serialize<T>(T item)
        {
            // The payload is JSON nested as a string inside the wrapper's JSON. A null item throws
            // here, since GetType is called on it.
            var serializedData = new SerializedData(item);
            var serialized = UnityEngine.JsonUtility.ToJson(serializedData);

            return serialized;
        }

        public static T Deserialize<T>(string serialized)
        {
            try
            {
                var serializedData = UnityEngine.JsonUtility.FromJson<SerializedData>(serialized);
                // FullName carries no assembly name, so Type.GetType resolves it only in the
                // calling assembly or the core library, and returns null otherwise.
                var type = Type.GetType(serializedData.Type);
                // Needs a parameterless constructor. A null type makes CreateInstance throw, and
                // that exception ends in the catch below.
                var item = (T)System.Activator.CreateInstance(type);
                UnityEngine.JsonUtility.FromJsonOverwrite(serializedData.Data, item);
                return item;
            }
            catch (Exception exc)
            {
                // Any failure is logged rather than rethrown, and the caller gets default(T).
                UnityEngine.Debug.LogException(exc);
                return default(T);
            }
        }

        public static List<T> Deserialize<T>(List<string> serialized)
        {
            var items = new List<T>();
            foreach (var item in serialized)
            {
                var deserialized = Deserialize<T>(item);
                // Skips items that failed. For a value-type T, default is not null, so failed
                // items are kept as default values.
                if (deserialized != null)
                    items.Add(deserialized);
            }

            return items;
        }
    }
}
