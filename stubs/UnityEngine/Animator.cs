// Stand-in for Unity's Animator: no clips; when enabled it enters the states listed in the prefab
// (name, tag, length) one after another from the first, staying in the last, and calls the
// StateMachineBehaviours named in the prefab (OnStateMachineEnter, OnStateEnter, OnStateExit);
// Play enters a state by name at a point of its length.
// Its parameters are a plain store; its states and behaviours are its runtimeAnimatorController.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        public class State
        {
            public string name;
            public string tag;
            public float length = 1f;
        }

        public State[] states = new State[0];
        /// <summary>Class names of the StateMachineBehaviours on the state machine.</summary>
        public string[] behaviours = new string[0];

        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] StateMachineBehaviour[] behaviourObjects;
        [NonSerialized] int current;
        [NonSerialized] float enteredTime;

        StateMachineBehaviour[] Behaviours => behaviourObjects ??= behaviours.Select(n => (StateMachineBehaviour)Activator.CreateInstance(Type.GetType(n, true))).ToArray();

        public T GetBehaviour<T>() where T : StateMachineBehaviour => Behaviours.OfType<T>().FirstOrDefault();

        public void SetTrigger(string name) => parameters[name] = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;

        /// <summary>The states and behaviours, which another Animator can take over; null clears them.</summary>
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => states.Length == 0 && behaviours.Length == 0 ? null : new RuntimeAnimatorController { states = states, behaviours = behaviours };
            set
            {
                states = value?.states ?? new State[0];
                behaviours = value?.behaviours ?? new string[0];
                behaviourObjects = null;
            }
        }

        AnimatorStateInfo Info => new AnimatorStateInfo { name = states[current].name, tag = states[current].tag, normalizedTime = (Time.time - enteredTime) / states[current].length };

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info;

        /// <summary>Enters the named state at a normalized time of its length (one layer here).</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            int index = Array.FindIndex(states, s => s.name == stateName);
            if (index < 0)
            {
                Debug.LogWarning("Animator " + name + ": no state " + stateName);
                return;
            }
            if (index != current)
            {
                foreach (StateMachineBehaviour b in Behaviours) b.OnStateExit(this, Info, 0);
                current = index;
                foreach (StateMachineBehaviour b in Behaviours) b.OnStateEnter(this, Info, 0);
            }
            enteredTime = Time.time - normalizedTime * states[index].length;
        }

        /// <summary>Enters the named state from its start (no blending here).</summary>
        public void CrossFade(string stateName, float transitionDuration) => Play(stateName, 0, 0f);

        void OnEnable()
        {
            current = 0;
            enteredTime = Time.time;
            foreach (StateMachineBehaviour b in Behaviours) b.OnStateMachineEnter(this, 0);
            if (states.Length == 0) return;
            foreach (StateMachineBehaviour b in Behaviours) b.OnStateEnter(this, Info, 0);
        }

        void Update()
        {
            while (current < states.Length - 1 && Time.time - enteredTime >= states[current].length)
            {
                enteredTime += states[current].length;
                foreach (StateMachineBehaviour b in Behaviours) b.OnStateExit(this, Info, 0);
                current++;
                foreach (StateMachineBehaviour b in Behaviours) b.OnStateEnter(this, Info, 0);
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal Animator.State[] states;
        internal string[] behaviours;
    }

    public struct AnimatorStateInfo
    {
        internal string name, tag;
        public float normalizedTime;

        public bool IsName(string name) => this.name == name;
        public bool IsTag(string tag) => this.tag == tag;
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }
}
