// Helpers shared by the world stand-ins (Unity engine; Unity can't run here): CRC-32, box transforms and
// message calls that take one argument.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class WorldUtil
    {
        private static readonly uint[] crcTable = BuildCrcTable();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> messages = new Dictionary<(Type, string, Type), MethodInfo>();

        private static uint[] BuildCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        public static uint Crc32(byte[] data, int offset, int count, uint crc = 0)
        {
            crc = ~crc;
            for (int i = offset; i < offset + count; i++)
                crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }

        /// <summary>The axis-aligned box that holds a local box once transformed by a matrix.</summary>
        public static Bounds TransformBounds(Bounds local, Matrix4x4 m)
        {
            Vector3 center = m.MultiplyPoint3x4(local.center);
            Vector3 e = local.extents, extents = Vector3.zero;
            for (int i = 0; i < 3; i++)
                extents[i] = Mathf.Abs(m[i, 0]) * e.x + Mathf.Abs(m[i, 1]) * e.y + Mathf.Abs(m[i, 2]) * e.z;
            return new Bounds(center, extents * 2f);
        }

        /// <summary>Calls a message that takes one argument (or none) on every behaviour of an object, as Unity's
        /// physics messages do (disabled behaviours included).</summary>
        public static void Send(GameObject go, string name, object arg)
        {
            if (go == null || go.isAsset)
                return;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (!mb.awoken || mb.isDestroyed)
                    continue;
                MethodInfo method = Find(mb.GetType(), name, arg?.GetType());
                if (method == null)
                    continue;
                try
                {
                    method.Invoke(mb, method.GetParameters().Length == 0 ? null : new[] { arg });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        private static MethodInfo Find(Type type, string name, Type argType)
        {
            if (messages.TryGetValue((type, name, argType), out MethodInfo found))
                return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name == name && (ps.Length == 0 || ps.Length == 1 && argType != null && ps[0].ParameterType.IsAssignableFrom(argType)))
                    {
                        found = m;
                        break;
                    }
                }
            messages[(type, name, argType)] = found;
            return found;
        }
    }
}
