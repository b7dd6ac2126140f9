// Stand-in for the FMOD Studio API (FMOD, FMOD.Studio; a native sound engine that can't run here): event
// instances, buses and VCAs keep their state (started, paused, parameters, 3D attributes, volume, playback
// state, released); nothing is heard.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE = 30,
        ERR_EVENT_NOTFOUND = 74,
    }

    public struct VECTOR
    {
        public float x, y, z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR forward;
        public VECTOR up;
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE,
    }

    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING,
    }

    /// <summary>The state behind an EventInstance handle.</summary>
    internal sealed class EventState
    {
        public string path;
        public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        public bool paused, released, valid = true;
        public readonly Dictionary<string, float> parameters = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        public ATTRIBUTES_3D attributes;
        public Transform attachedTo;

        public void Stop()
        {
            state = PLAYBACK_STATE.STOPPED;
            if (released)
                Destroy();
        }

        public void Destroy()
        {
            valid = false;
            EventInstance.live.Remove(this);
        }
    }

    public struct EventInstance
    {
        /// <summary>Instances that were created and not yet destroyed (released and stopped).</summary>
        internal static readonly List<EventState> live = new List<EventState>();

        internal EventState handle;

        internal EventInstance(string path)
        {
            handle = new EventState { path = path };
            live.Add(handle);
        }

        public bool isValid() => handle != null && handle.valid;

        private RESULT Do(Action<EventState> action)
        {
            if (!isValid())
                return RESULT.ERR_INVALID_HANDLE;
            action(handle);
            return RESULT.OK;
        }

        public RESULT start() => Do(s =>
        {
            // The instance is marked PLAYING at once and stays PLAYING until stop or
            // stopAllEvents, while FMOD passes through STARTING and lets an event that ends on its
            // own become STOPPED.
            s.state = PLAYBACK_STATE.PLAYING;
            FMODUnity.RuntimeManager.Played(s.path);
        });

        /// <summary>
        /// The mode is ignored, so ALLOWFADEOUT stops at once, unlike FMOD, where it goes through
        /// STOPPING while the event fades out; a released instance is therefore destroyed here on
        /// the same call.
        /// </summary>
        public RESULT stop(STOP_MODE mode) => Do(s => s.Stop());

        /// <summary>As FMOD: the instance is destroyed once it is stopped (at once if it isn't playing).</summary>
        public RESULT release() => Do(s =>
        {
            s.released = true;
            if (s.state == PLAYBACK_STATE.STOPPED)
                s.Destroy();
        });

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = isValid() ? handle.state : PLAYBACK_STATE.STOPPED;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setPaused(bool paused) => Do(s => s.paused = paused);

        public RESULT getPaused(out bool paused)
        {
            paused = isValid() && handle.paused;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        /// <summary>
        /// Any name is stored and OK is returned, unlike FMOD, which returns an error for a
        /// parameter the event does not define; ignoreseekspeed is ignored.
        /// </summary>
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false) => Do(s => s.parameters[name] = value);

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) => Do(s => s.attributes = attributes);
    }

    public struct Bus
    {
        internal string path;
        internal static readonly Dictionary<string, (float volume, bool paused)> states = new Dictionary<string, (float, bool)>(StringComparer.OrdinalIgnoreCase);

        private (float volume, bool paused) State => states.TryGetValue(path ?? "", out var s) ? s : (1f, false);

        public RESULT setVolume(float volume)
        {
            states[path] = (volume, State.paused);
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume)
        {
            volume = State.volume;
            return RESULT.OK;
        }

        /// <summary>Every event is routed to the master bus ("bus:/"); other buses hold no events here.</summary>
        public RESULT stopAllEvents(STOP_MODE mode)
        {
            if (string.Equals(path?.TrimEnd('/'), "bus:", StringComparison.OrdinalIgnoreCase))
                foreach (EventState s in EventInstance.live.ToArray())
                    s.Stop();
            return RESULT.OK;
        }
    }

    public struct VCA
    {
        internal string path;
        internal static readonly Dictionary<string, float> volumes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);

        public RESULT setVolume(float volume)
        {
            volumes[path] = volume;
            return RESULT.OK;
        }
    }

    /// <summary>The Studio system: global parameters.</summary>
    public struct System
    {
        internal static readonly Dictionary<string, float> parameters = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);

        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            parameters[name] = value;
            return RESULT.OK;
        }
    }
}
