// Stand-in of the Unity engine's Animator (no Unity exists on these machines): states by name
// whose normalizedTime grows with game time over their length, with the animation events and the
// following state that the scene gives them. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public class State
        {
            public float length = 1;
            public string next;
            public (float time, string method)[] events = new (float, string)[0];
        }

        /// <summary>The scene's states; one it does not name lasts 1 s.</summary>
        public readonly Dictionary<string, State> states = new Dictionary<string, State>();
        public string defaultState = "";
        [NonSerialized] string current;
        [NonSerialized] float normalizedTime;
        [NonSerialized] internal Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public bool isInitialized => gameObject.activeInHierarchy;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            current = stateName;
            this.normalizedTime = normalizedTime;
        }

        public void SetBool(string name, bool value) => bools[name] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo(current, normalizedTime);

        internal void Restart() => Play(defaultState, 0, 0);

        // Events passed in this step are called on this object's behaviours.
        internal void Advance(float deltaTime)
        {
            if (current == null)
            {
                Restart();
            }
            var name = current;
            states.TryGetValue(name, out var state);
            float before = normalizedTime;
            normalizedTime += deltaTime / (state?.length ?? 1);
            if (state == null)
            {
                return;
            }
            foreach (var (time, method) in state.events.Where(e => before <= e.time && e.time < normalizedTime))
            {
                foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>())
                {
                    Engine.Call(behaviour, method);
                }
            }
            if (current == name && normalizedTime >= 1 && state.next != null)
            {
                Play(state.next, 0, 0);
            }
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;

        public AnimatorStateInfo(string name, float normalizedTime)
        {
            this.name = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        public bool IsName(string name) => this.name == name;
    }
}
