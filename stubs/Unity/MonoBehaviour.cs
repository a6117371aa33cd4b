// Stand-in for the Unity engine's MonoBehaviour and its coroutine types (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A game script. Its Unity messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, OnGUI,
    /// OnApplicationQuit) are found by reflection and called by EngineHost.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledState, started, startQueued, pendingAwake;
        internal Action updateCall, guiCall;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the routine up to its first yield now; null (with an error logged) when the object is inactive.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);

        /// <summary>Stops the coroutine whose root is this enumerator instance, if any.</summary>
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines.ToArray())
                if (ReferenceEquals(c.root, routine)) EngineHost.StopCoroutine(c);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) EngineHost.StopCoroutine(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToArray()) EngineHost.StopCoroutine(c);
        }

        internal override void OnActivated() => EngineHost.Activate(this);
        internal override void OnDeactivated() => EngineHost.Deactivate(this);
        internal override void OnEnabledChanged() => EngineHost.EnabledChanged(this);
    }

    public class YieldInstruction { }

    /// <summary>A reusable, stateless descriptor: the wait is measured from the moment it is yielded, in game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Resumes the coroutine at the end of the current frame (after OnGUI).</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Handle of a running coroutine; also its state: an explicit stack of nested enumerators.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int readyFrame;      // earliest frame to resume
        internal double resumeAt;     // for WaitForSeconds
        internal object waitFor;      // a Coroutine or AsyncOperation being waited on
        internal bool atEndOfFrame;

        internal Coroutine() { }
    }
}
