// Stand-in for UnityEngine.Animator (Unity engine), written for this project.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        /// <summary>
        /// applyRootMotion has no effect here, because no motion is produced; Unity moves the
        /// object by the clips' root motion when it is set.
        /// </summary>
        public bool applyRootMotion;
        public float speed = 1f;

        [NonSerialized] AnimatorStateDef cur;
        [NonSerialized] float time;
        [NonSerialized] bool fresh;
        [NonSerialized] int version;
        [NonSerialized] Dictionary<AnimatorStateDef, List<StateMachineBehaviour>> instances;
        [NonSerialized] Dictionary<int, float> floats;
        [NonSerialized] Dictionary<int, int> ints;
        [NonSerialized] Dictionary<int, bool> bools;
        [NonSerialized] List<string> entered;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                if (ReferenceEquals(m_Controller, value)) return;
                m_Controller = value;
                cur = null;
                instances = null;
            }
        }

        // Every state entered, in order (for the host and tests).
        public List<string> EnteredStates => entered ??= new List<string>();
        public string CurrentStateName { get { Init(); return cur?.name; } }

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
            return (int)h;
        }

        Dictionary<int, float> Floats => floats ??= new Dictionary<int, float>();
        Dictionary<int, int> Ints => ints ??= new Dictionary<int, int>();
        Dictionary<int, bool> Bools => bools ??= new Dictionary<int, bool>();

        /// <summary>
        /// Any name is stored, even one the controller lacks; Unity warns that such a parameter
        /// does not exist and keeps nothing.
        /// </summary>
        public void SetBool(string name, bool value) => Bools[StringToHash(name)] = value;
        public bool GetBool(string name) => Bools.TryGetValue(StringToHash(name), out bool v) && v;
        public void SetInteger(string name, int value) => Ints[StringToHash(name)] = value;
        public int GetInteger(string name) => Ints.TryGetValue(StringToHash(name), out int v) ? v : 0;
        public void SetFloat(string name, float value) => Floats[StringToHash(name)] = value;
        public float GetFloat(string name) => Floats.TryGetValue(StringToHash(name), out float v) ? v : 0f;
        // Damped: moves toward value with time constant dampTime.
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float c = GetFloat(name);
            SetFloat(name, dampTime <= 0f ? value : c + (value - c) * (1f - Mathf.Pow(2.718281828f, -deltaTime / dampTime)));
        }

        // A trigger enters the state of that name when there is one (consumed); otherwise it stays set.
        public void SetTrigger(string name)
        {
            // Unity leaves a trigger set until a transition that uses it fires; it never enters a
            // state by matching the trigger's name.
            int id = StringToHash(name);
            Bools[id] = true;
            AnimatorStateDef s = m_Controller?.FindState(id);
            if (s == null || !isActiveAndEnabled) return;
            Bools[id] = false;
            Enter(s, 0f);
        }
        public void ResetTrigger(string name) => Bools[StringToHash(name)] = false;

        // Playing the current state again without a time keeps it running, as Unity does.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The layer argument is ignored because there is one layer; Unity uses the given
            // layer, or the first one holding the state when it is -1.
            AnimatorStateDef s = m_Controller?.FindState(stateName);
            if (s == null || !isActiveAndEnabled) return;
            bool keep = float.IsNegativeInfinity(normalizedTime);
            if (keep && s == cur) return;
            Enter(s, keep ? 0f : normalizedTime * s.length);
        }
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
        {
            AnimatorStateDef s = m_Controller?.FindState(stateName);
            if (s == null || !isActiveAndEnabled) return;
            bool keep = float.IsNegativeInfinity(fixedTime);
            if (keep && s == cur) return;
            Enter(s, keep ? 0f : fixedTime);
        }
        // No blending: a cross-fade switches at once.
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) =>
            Play(stateName, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) =>
            PlayInFixedTime(stateName, layer, fixedTimeOffset);

        /// <summary>
        /// Always false because states switch at once; Unity reports true during a cross-fade or
        /// transition.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Init();
            return Info(cur);
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            T[] all = GetBehaviours<T>();
            return all.Length > 0 ? all[0] : null;
        }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var list = new List<T>();
            if (m_Controller != null)
                foreach (var s in m_Controller.states)
                    foreach (var b in Behaviours(s)) if (b is T t) list.Add(t);
            return list.ToArray();
        }

        AnimatorStateInfo Info(AnimatorStateDef s) => s == null ? default : new AnimatorStateInfo
        {
            name = s.name, shortNameHash = s.nameHash, fullPathHash = StringToHash("Base Layer." + s.name),
            normalizedTime = s.length > 0f ? time / s.length : 1f, length = s.length
        };

        // Each animator gets its own copies of the states' behaviours.
        List<StateMachineBehaviour> Behaviours(AnimatorStateDef s)
        {
            instances ??= new Dictionary<AnimatorStateDef, List<StateMachineBehaviour>>();
            if (!instances.TryGetValue(s, out var list))
            {
                list = new List<StateMachineBehaviour>();
                foreach (var b in s.behaviours) if (b != null) list.Add(Instantiate(b));
                instances[s] = list;
            }
            return list;
        }

        // The default state is entered the first time the animator is used.
        void Init()
        {
            if (cur == null && m_Controller != null && isActiveAndEnabled)
            {
                AnimatorStateDef d = m_Controller.FindState(m_Controller.defaultState ?? "");
                if (d != null) Enter(d, 0f);
            }
        }

        void Enter(AnimatorStateDef s, float at)
        {
            AnimatorStateDef old = cur;
            if (old != null)
            {
                AnimatorStateInfo oi = Info(old);
                foreach (var b in Behaviours(old)) b.OnStateExit(this, oi, 0);
            }
            cur = s;
            time = at;
            fresh = true;
            version++;
            int v = version;
            EnteredStates.Add(s.name);
            AnimatorStateInfo ni = Info(s);
            foreach (var b in Behaviours(s))
            {
                if (version != v) break;
                b.OnStateEnter(this, ni, 0);
            }
        }

        // Advances the state by deltaTime * speed, firing the events crossed; a finished non-looping state returns
        // to the default state.
        internal void Step(float dt)
        {
            if (m_Controller == null || !isActiveAndEnabled) return;
            Init();
            AnimatorStateDef s = cur;
            if (s == null) return;
            int v = version;
            float prev = time, now = prev + dt * speed, len = s.length;
            bool first = fresh;
            time = now;
            fresh = false;
            if (s.loop && len > 0f)
            {
                for (int k = Mathf.FloorToInt(prev / len); k <= Mathf.FloorToInt(now / len); k++)
                    foreach (var e in s.events.ToArray())
                    {
                        float at = k * len + e.time;
                        if ((first ? at >= prev : at > prev) && at <= now && !Fire(e, v)) return;
                    }
            }
            else
            {
                foreach (var e in s.events.ToArray())
                    if ((first ? e.time >= prev : e.time > prev) && e.time <= Mathf.Min(now, len) && !Fire(e, v)) return;
            }
            AnimatorStateInfo info = Info(s);
            foreach (var b in Behaviours(s))
            {
                if (version != v || !this) return;
                b.OnStateUpdate(this, info, 0);
            }
            // Unity holds a finished non-looping state on its last frame unless a transition
            // leaves it; here the default state is entered instead.
            if (!s.loop && now >= len && version == v)
            {
                AnimatorStateDef d = m_Controller.FindState(m_Controller.defaultState ?? "");
                if (d != null && d != s) Enter(d, 0f);
            }
        }

        // False when the animator changed state or was destroyed meanwhile, so the old state's events stop.
        bool Fire(AnimationEvent e, int v)
        {
            if (!this || !gameObject.activeInHierarchy) return false;
            foreach (Component c in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = Engine.MessageMethod(c.GetType(), e.functionName);
                // Components without the method are skipped silently, even when none has it; Unity
                // logs an error for an event with no receiver.
                if (m == null) continue;
                ParameterInfo[] ps = m.GetParameters();
                object[] args;
                if (ps.Length == 0) args = null;
                else if (ps.Length > 1) continue;
                else
                {
                    Type t = ps[0].ParameterType;
                    if (t == typeof(string)) args = new object[] { e.stringParameter };
                    else if (t == typeof(float)) args = new object[] { e.floatParameter };
                    else if (t == typeof(int)) args = new object[] { e.intParameter };
                    else if (t == typeof(AnimationEvent)) args = new object[] { e };
                    else continue;
                }
                Engine.Invoke(c, e.functionName, args ?? Array.Empty<object>());
            }
            return version == v && this;
        }
    }

    public static partial class Engine
    {
        static partial void AnimatorStep()
        {
            float dt = Time.deltaTime;
            foreach (Animator a in PhysicsWorld.Live<Animator>()) if (a) a.Step(dt);
        }
    }
}
