// Stand-in for FMOD for Unity's integration (FMODUnity: RuntimeManager, RuntimeUtils, EventRef; a native
// sound engine that can't run here): creates stand-in event instances, buses and VCAs; nothing is heard.
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    [global::System.AttributeUsage(global::System.AttributeTargets.Field)]
    public sealed class EventRefAttribute : PropertyAttribute
    {
    }

    public static class RuntimeManager
    {
        /// <summary>Paths of the events started (one-shots and instances), oldest first, the last 256; for tests.</summary>
        public static readonly List<string> PlayedEvents = new List<string>();

        public static FMOD.Studio.System StudioSystem => default;

        internal static void Played(string path)
        {
            PlayedEvents.Add(path);
            if (PlayedEvents.Count > 256)
                PlayedEvents.RemoveAt(0);
        }

        public static EventInstance CreateInstance(string path) => new EventInstance(path);

        public static void PlayOneShot(string path, Vector3 position = default) => Played(path);

        public static void PlayOneShotAttached(string path, GameObject gameObject) => Played(path);

        /// <summary>The game's own form: a one-shot with one parameter set before it starts.</summary>
        public static void PlayOneShotAttached(string path, string parameterName, float parameterValue, GameObject gameObject) => Played(path);

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
        {
            if (instance.isValid())
                instance.handle.attachedTo = transform;
        }

        public static Bus GetBus(string path) => new Bus { path = path };

        public static VCA GetVCA(string path) => new VCA { path = path };
    }

    public static class RuntimeUtils
    {
        public static VECTOR ToFMODVector(this Vector3 v) => new VECTOR { x = v.x, y = v.y, z = v.z };

        public static ATTRIBUTES_3D To3DAttributes(this Vector3 position)
        {
            return new ATTRIBUTES_3D { position = position.ToFMODVector(), forward = Vector3.forward.ToFMODVector(), up = Vector3.up.ToFMODVector() };
        }

        public static ATTRIBUTES_3D To3DAttributes(this Transform transform)
        {
            return new ATTRIBUTES_3D { position = transform.position.ToFMODVector(), forward = transform.forward.ToFMODVector(), up = transform.up.ToFMODVector() };
        }

        public static ATTRIBUTES_3D To3DAttributes(this GameObject gameObject) => gameObject.transform.To3DAttributes();
    }
}
