// Stand-in for UnityEngine.Animator, AnimatorStateInfo and StateMachineBehaviour
// (Unity engine; Unity can't run here). There is no controller asset: the
// Animator keeps its parameters and a current state per layer, set by Play; normalizedTime runs
// with game time over the state's length (1 s unless set). StateMachineBehaviours hear OnStateEnter/Exit
// when the state changes. The start program may add a little of what the controller asset held: state
// lengths with the state that follows, parameters that lead to a state, and animation events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>Base of AnimationState in Unity; only named here.</summary>
    public class TrackedReference
    {
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name, m_Path;
        internal float m_Time, m_Length, m_Speed;
        internal bool m_Loop;

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == m_Name || h == m_Path;
        }

        public int shortNameHash => m_Name;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        private sealed class Layer
        {
            public string name;
            public float weight;
            public string defaultState;
        }

        [Serializable]
        private sealed class StateSetup
        {
            public string state;
            public float length = 1f;
            public string next;
            public bool loop;
        }

        [Serializable]
        private sealed class Link
        {
            public string parameter;
            public bool value;
            public string state;
            public int layer;
        }

        [Serializable]
        private sealed class AnimEvent
        {
            public string state;
            public float time;
            public string function;
            public object argument;
        }

        [Serializable]
        private sealed class Slot
        {
            public StateMachineBehaviour behaviour;
            public string state;
            public int layer;
        }

        private sealed class Current
        {
            public int hash;
            public string name;
            public float time, stamp, evaluated;
        }

        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private static readonly HashSet<Animator> all = new HashSet<Animator>();

        [SerializeField] private float m_Speed = 1f;
        [SerializeField] private List<Layer> layers = new List<Layer> { new Layer { name = "Base Layer", weight = 1f } };
        [SerializeField] private List<StateSetup> setups = new List<StateSetup>();
        [SerializeField] private List<Link> links = new List<Link>();
        [SerializeField] private List<AnimEvent> events = new List<AnimEvent>();
        [SerializeField] private List<Slot> slots = new List<Slot>();
        [NonSerialized] private bool ownSlots;
        [NonSerialized] private Current[] states;
        [NonSerialized] private readonly Dictionary<int, object> values = new Dictionary<int, object>();
        [NonSerialized] private readonly List<Link> pending = new List<Link>();
        [NonSerialized] private readonly HashSet<int> triggers = new HashSet<int>();

        [field: SerializeField] public bool fireEvents { get; set; } = true;

        public Animator()
        {
            lock (all)
                all.Add(this);
        }

        /// <summary>Unity's hash of a name (CRC-32 of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(name ?? "");
            int h = (int)WorldUtil.Crc32(bytes, 0, bytes.Length);
            lock (names)
                names[h] = name;
            return h;
        }

        private static string NameOf(int hash)
        {
            lock (names)
                return names.TryGetValue(hash, out string n) ? n : null;
        }

        public float speed
        {
            get => m_Speed;
            set
            {
                AdvanceAll();
                m_Speed = value;
            }
        }

        // ---- What the controller asset held: hooks for the start program ----


        /// <summary>The state that a layer starts in (and returns to on Rebind).</summary>
        public void SetDefaultState(string state, int layer = 0)
        {
            layers[layer].defaultState = state;
            StringToHash(state);
            states = null;
        }

        /// <summary>The length of a state in seconds and, optionally, the state that follows when it ends.</summary>
        public void SetStateLength(string state, float seconds, string next = null, bool loop = false)
        {
            setups.RemoveAll(s => s.state == state);
            setups.Add(new StateSetup { state = state, length = seconds, next = next, loop = loop });
            StringToHash(state);
            if (next != null)
                StringToHash(next);
        }

        /// <summary>SetTrigger(parameter), or SetBool(parameter, value) changing it to value, leads to the state.</summary>
        public void AddTransition(string parameter, string state, bool value = true, int layer = 0)
        {
            links.Add(new Link { parameter = parameter, value = value, state = state, layer = layer });
            StringToHash(parameter);
            StringToHash(state);
        }

        /// <summary>An animation event: the function is called on the object's behaviours when the state reaches the
        /// normalized time (the argument, if any, is passed to a method that takes one).</summary>
        public void AddEvent(string state, float normalizedTime, string function, object argument = null)
        {
            events.Add(new AnimEvent { state = state, time = normalizedTime, function = function, argument = argument });
        }

        /// <summary>A copy of an Animator gets behaviours of its own, as in Unity.</summary>
        private List<Slot> Slots()
        {
            if (!ownSlots)
            {
                foreach (Slot s in slots)
                    if (s.behaviour != null)
                        s.behaviour = Object.Instantiate(s.behaviour);
                ownSlots = true;
            }
            return slots;
        }

        // ---- Parameters ----

        private void SetValue(int hash, object value, bool trigger)
        {
            if (!values.TryGetValue(hash, out object before) && value is bool)
                before = false;
            values[hash] = value;
            if (!(value is bool b) || !trigger && Equals(before, value))
                return;
            string name = NameOf(hash);
            pending.AddRange(links.Where(l => l.parameter == name && l.value == b));
        }

        public void SetBool(int id, bool value) => SetValue(id, value, false);

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        public bool GetBool(int id) => values.TryGetValue(id, out object v) && v is bool b && b;

        public bool GetBool(string name) => GetBool(StringToHash(name));

        public void SetFloat(int id, float value) => SetValue(id, value, false);

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);

        public void SetInteger(int id, int value) => SetValue(id, value, false);

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);

        public int GetInteger(int id) => values.TryGetValue(id, out object v) ? Convert.ToInt32(v) : 0;

        /// <summary>The trigger stays set until a transition added with AddTransition uses it, or ResetTrigger.</summary>
        public void SetTrigger(int id)
        {
            triggers.Add(id);
            SetValue(id, true, true);
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void ResetTrigger(int id)
        {
            values[id] = false;
            string name = NameOf(id);
            pending.RemoveAll(l => l.parameter == name);
        }

        // ---- States ----

        private StateSetup Setup(string state) => state == null ? null : setups.FirstOrDefault(s => s.state == state);

        private float LengthOf(string state) => Setup(state)?.length ?? 1f;

        private Current[] States()
        {
            if (states == null || states.Length != layers.Count)
                states = layers.Select(l => new Current { name = l.defaultState, hash = l.defaultState == null ? 0 : StringToHash(l.defaultState), stamp = Time.time }).ToArray();
            return states;
        }

        /// <summary>Adds the game time passed since the last look, when the Animator runs.</summary>
        private void AdvanceAll()
        {
            foreach (Current c in States())
            {
                if (isActiveAndEnabled)
                    c.time += (Time.time - c.stamp) * m_Speed;
                c.stamp = Time.time;
            }
        }

        private AnimatorStateInfo Info(int layer)
        {
            Current c = States()[layer];
            string path = c.name != null ? layers[layer].name + "." + c.name : null;
            StateSetup s = Setup(c.name);
            return new AnimatorStateInfo
            {
                m_Name = c.hash, m_Path = path != null ? StringToHash(path) : c.hash, m_Time = c.time, m_Length = s?.length ?? 1f, m_Speed = m_Speed, m_Loop = s?.loop ?? false
            };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AdvanceAll();
            return Info(layerIndex);
        }

        private void Notify(int layer, bool enter)
        {
            AnimatorStateInfo info = Info(layer);
            string state = States()[layer].name;
            foreach (Slot s in Slots().ToArray())
            {
                if (s.behaviour == null || s.layer != layer || s.state != null && s.state != state && StringToHash(s.state) != info.shortNameHash)
                    continue;
                try
                {
                    if (enter)
                        s.behaviour.OnStateEnter(this, info, layer);
                    else
                        s.behaviour.OnStateExit(this, info, layer);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Leaves the layer's state (OnStateExit) and enters the new one (OnStateEnter) at the normalized time.</summary>
        private void Enter(int hash, int layer, float normalizedTime)
        {
            if (layer < 0)
                layer = 0;
            AdvanceAll();
            Current c = States()[layer];
            if (c.hash == hash && float.IsNegativeInfinity(normalizedTime))
                return;
            if (c.hash != 0)
                Notify(layer, false);
            c.hash = hash;
            c.name = NameOf(hash);
            c.time = (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime) * LengthOf(c.name);
            c.evaluated = c.time - 1e-5f;
            c.stamp = Time.time;
            Notify(layer, true);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(stateNameHash, layer, normalizedTime);

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);

        /// <summary>Back to the default states with no parameters set.</summary>
        public void Rebind()
        {
            values.Clear();
            pending.Clear();
            triggers.Clear();
            states = null;
        }

        /// <summary>Advances the Animator by deltaTime seconds and evaluates it.</summary>
        public void Update(float deltaTime)
        {
            AdvanceAll();
            foreach (Current c in States())
                c.time += deltaTime * m_Speed;
            Evaluate();
        }

        /// <summary>Transitions waiting on parameters (a trigger is used up by the one it starts), animation events
        /// passed since the last look, states that ended and lead on.</summary>
        private void Evaluate()
        {
            while (pending.Count > 0)
            {
                Link l = pending[0];
                pending.RemoveAt(0);
                int hash = StringToHash(l.parameter);
                if (!values.TryGetValue(hash, out object v) || !Equals(v, l.value))
                    continue;
                if (triggers.Contains(hash))
                    values[hash] = false;
                Enter(StringToHash(l.state), l.layer, 0f);
            }
            for (int layer = 0; layer < States().Length; layer++)
            {
                Current c = States()[layer];
                float length = Mathf.Max(LengthOf(c.name), 1e-6f), before = c.evaluated / length, now = c.time / length;
                c.evaluated = c.time;
                if (fireEvents)
                    foreach (AnimEvent e in events.Where(e => e.state == c.name && e.time > before && e.time <= now).ToArray())
                        WorldUtil.Send(gameObject, e.function, e.argument);
                StateSetup s = Setup(c.name);
                if (s?.next != null && now >= 1f && States()[layer] == c && c.name == s.state)
                {
                    float over = c.time - length;
                    Enter(StringToHash(s.next), layer, 0f);
                    c.time = over;
                    c.evaluated = -1e-5f;
                }
            }
        }

        /// <summary>Called once per frame (from Physics.Step): every running Animator moves on by the frame's time.</summary>
        internal static void Tick()
        {
            Animator[] list;
            lock (all)
            {
                all.RemoveWhere(a => a.isDestroyed);
                list = all.ToArray();
            }
            foreach (Animator a in list)
                if (a.go != null && !a.go.isAsset && a.isActiveAndEnabled)
                {
                    a.AdvanceAll();
                    a.Evaluate();
                }
                else if (a.states != null)
                    a.AdvanceAll();
        }
    }
}
