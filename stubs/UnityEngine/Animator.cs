// Stand-in for Unity's Animator and SpriteRenderer (UnityEngine). Parameters are stored; the host
// gives an animator its controller's part as a table trigger -> (state, length): the trigger enters
// the state, which returns to the default state after its length in scaled time. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private Dictionary<string, (string state, float length)> transitions = new Dictionary<string, (string, float)>();
        [NonSerialized] private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] private string state = "";
        [NonSerialized] private float stateEnds;

        // Host: the controller asset's part.
        public void AddTransition(string trigger, string state, float length)
        {
            transitions[trigger] = (state, length);
        }

        public void SetTrigger(string name)
        {
            if (transitions.TryGetValue(name, out (string state, float length) next))
            {
                state = next.state;
                stateEnds = Time.time + next.length;
            }
        }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;
        public void SetBool(string name, bool value) => bools[name] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(Time.time < stateEnds ? state : "");
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string state;

        internal AnimatorStateInfo(string state)
        {
            this.state = state;
        }

        public bool IsName(string name) => state == name;
    }

    public class SpriteRenderer : Component
    {
        public bool flipY;
    }
}
