// Stand-in for UnityEngine.RuntimeAnimatorController, AnimationEvent, StateMachineBehaviour and AnimatorStateInfo (Unity engine), written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
    // An animator controller defined in code by the host: named states with a length, events and behaviours.
    public class RuntimeAnimatorController : Object
    {
        public readonly List<AnimatorStateDef> states = new List<AnimatorStateDef>();
        public string defaultState;

        public RuntimeAnimatorController(string name) { this.name = name; }

        public AnimatorStateDef AddState(string name, float length, bool loop = false)
        {
            var s = new AnimatorStateDef(name, length, loop);
            states.Add(s);
            defaultState ??= name;
            return s;
        }

        public AnimatorStateDef FindState(string name) => FindState(Animator.StringToHash(name));

        public AnimatorStateDef FindState(int hash)
        {
            foreach (var s in states) if (s.nameHash == hash) return s;
            return null;
        }
    }

    public class AnimatorStateDef
    {
        public readonly string name;
        public readonly int nameHash;
        public float length;
        public bool loop;
        public readonly List<AnimationEvent> events = new List<AnimationEvent>();
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        public AnimatorStateDef(string name, float length, bool loop)
        {
            this.name = name;
            nameHash = Animator.StringToHash(name);
            this.length = length;
            this.loop = loop;
        }

        // Events are kept in time order.
        public AnimatorStateDef AddEvent(float time, string function, string stringParameter = null, float floatParameter = 0f, int intParameter = 0)
        {
            var e = new AnimationEvent { time = time, functionName = function, stringParameter = stringParameter, floatParameter = floatParameter, intParameter = intParameter };
            int i = events.Count;
            while (i > 0 && events[i - 1].time > time) i--;
            events.Insert(i, e);
            return this;
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>
        /// IsName compares the query with this string, while Unity's IsName compares the name's
        /// hash with the hash fields, so an info whose name is unset, such as the default struct,
        /// never matches here even when shortNameHash or fullPathHash is set.
        /// </summary>
        internal string name;
        public int shortNameHash, fullPathHash;
        public float normalizedTime, length;

        // Matches the state's name, or its full path on the base layer.
        public bool IsName(string name) => this.name != null && (name == this.name || name == "Base Layer." + this.name);
    }
}
