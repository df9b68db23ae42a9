// Stand-in of the Unity engine's player loop: MonoBehaviour messages found by reflection and sent
// in Unity's order, coroutines and yield instructions, Invoke, Time with a fixed frame step, and
// the scene loads queued by SceneManager. RunFrame is the one entry that advances a frame; the
// player stand-in and the tests both use it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineStandIn
    {
        /// <summary>Seconds of game time that one frame lasts (at timeScale 1).</summary>
        public const float FrameStep = 0.02f;

        internal static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Behaviour> startQueue = new List<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Timer> timers = new List<Timer>();
        private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        private static MonoBehaviour runner;

        internal static bool SceneBuilding { get; set; }

        private class Timer
        {
            public MonoBehaviour Owner; public string Method; public float Due; public float Repeat; public Action Action;
        }

        /// <summary>Advances the engine by one frame: scene loads, FixedUpdate and the physics step, Start, Update,
        /// coroutines and Invoke, LateUpdate, end-of-frame coroutines, then pending destroys.</summary>
        public static void RunFrame()
        {
            // Every frame lasts exactly FrameStep seconds, whatever the wall clock does; in Unity
            // a frame lasts as long as it really took, capped by maximumDeltaTime.
            Time.Advance(FrameStep);
            SceneManager.ProcessPendingLoads();
            if (Time.timeScale > 0f)
            {
                // FixedUpdate and the physics step run once a frame over deltaTime here, and are
                // skipped entirely at timeScale 0; Unity runs FixedUpdate as many times as
                // fixedDeltaTime fits into the time that passed, so it may run zero, one or
                // several times in one frame.
                foreach (var b in LiveBehaviours()) Send(b, "FixedUpdate");
                PhysicsWorld.Step(Time.deltaTime);
                StepCoroutines(YieldPhase.FixedUpdate);
            }
            RunStarts();
            foreach (var b in LiveBehaviours()) Send(b, "Update");
            RunTimers();
            StepCoroutines(YieldPhase.Update);
            foreach (var b in LiveBehaviours()) Send(b, "LateUpdate");
            StepCoroutines(YieldPhase.EndOfFrame);
            FlushDestroys();
        }

        /// <summary>Ends the application as the engine does when its player exits: every live
        /// behaviour gets OnApplicationQuit, then Application.quitting is raised, then the scenes are
        /// torn down (every object but the hidden ones is destroyed: OnDisable, OnDestroy). A later
        /// load starts a new run.</summary>
        public static void EndApplication()
        {
            foreach (var b in behaviours.Where(b => b.awoken && !b.destroyed).ToList()) Send(b, "OnApplicationQuit");
            Application.RaiseQuitting();
            foreach (var root in SceneManager.AllLoadedRoots().Where(go => (go.hideFlags & HideFlags.DontSave) != HideFlags.DontSave).ToList()) Object.DestroyImmediate(root);
            Application.QuitRequested = false;
        }

        /// <summary>Runs a routine on a hidden runner object, a frame per step, until it ends or maxFrames
        /// pass; an exception the routine throws is thrown again here.</summary>
        public static bool RunToEnd(IEnumerator routine, int maxFrames)
        {
            if (runner == null)
            {
                var go = new GameObject("EngineStandInRunner") { hideFlags = HideFlags.HideAndDontSave };
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<MonoBehaviour>();
            }
            var coroutine = runner.StartCoroutine(routine);
            for (int i = 0; i < maxFrames && !coroutine.finished; i++) RunFrame();
            if (coroutine.error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(coroutine.error).Throw();
            return coroutine.finished;
        }

        /// <summary>Calls action after the given game seconds.</summary>
        internal static void After(float seconds, Action action) { timers.Add(new Timer { Due = Time.time + seconds, Repeat = -1f, Action = action }); }

        private static List<Behaviour> LiveBehaviours() { return behaviours.Where(b => b.started && b.isActiveAndEnabled).ToList(); }

        private static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var batch = startQueue.ToList();
                startQueue.Clear();
                foreach (var b in batch)
                {
                    if (b.started || b.destroyed || !b.isActiveAndEnabled) { if (!b.started && !b.destroyed) startQueue.Add(b); continue; }
                    b.started = true;
                    var result = Send(b, "Start");
                    if (result is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
                }
                if (batch.All(b => !b.started)) break;
            }
        }

        private static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var o in list) Object.DestroyNow(o);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var method)) return method;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
                if (method != null) break;
            }
            methodCache[(type, name)] = method;
            return method;
        }

        private static object Send(object target, string message, object argument = null)
        {
            var method = FindMethod(target.GetType(), message);
            if (method == null) return null;
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void SendMessage(object target, string message, object argument = null) { Send(target, message, argument); }

        /// <summary>Called after a change that may switch an object's activeInHierarchy.</summary>
        internal static void HierarchyActivityChanged(GameObject go, bool wasActiveInHierarchy)
        {
            if (!go.constructed) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActiveInHierarchy) Activate(go);
            else if (!now && wasActiveInHierarchy) Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var t in go.transform.SelfAndDescendants(x => x == go.transform || x.gameObject.activeSelf))
            {
                foreach (var c in t.gameObject.ComponentList.ToList())
                {
                    if (!t.gameObject.activeInHierarchy) break;
                    ActivateComponent(c);
                }
            }
        }

        internal static void ActivateComponent(Component c)
        {
            if (!(c is Behaviour b) || b.destroyed) return;
            if (!behaviours.Contains(b)) behaviours.Add(b);
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.enabledState && b.gameObject.activeInHierarchy) EnableBehaviour(b);
        }

        internal static void EnableBehaviour(Behaviour b)
        {
            if (!b.awoken) { ActivateComponent(b); return; }
            b.enabledState = true;
            Send(b, "OnEnable");
            if (!b.started && !startQueue.Contains(b)) startQueue.Add(b);
        }

        internal static void DisableBehaviour(Behaviour b)
        {
            if (!b.enabledState) return;
            b.enabledState = false;
            Send(b, "OnDisable");
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var t in go.transform.SelfAndDescendants(x => x == go.transform || x.gameObject.activeSelf))
            {
                foreach (var c in t.gameObject.ComponentList.ToList())
                {
                    if (c is MonoBehaviour mb) StopCoroutines(mb);
                    if (c is Behaviour b) DisableBehaviour(b);
                }
            }
        }

        internal static void DestroyComponent(Component c, bool wasActive)
        {
            if (c is Behaviour b)
            {
                if (wasActive) DisableBehaviour(b);
                if (b is MonoBehaviour mb) { StopCoroutines(mb); CancelInvoke(mb, null); }
                if (b.awoken) Send(b, "OnDestroy");
                behaviours.Remove(b);
                startQueue.Remove(b);
            }
            c.destroyed = true;
        }

        // ---- coroutines ----

        internal enum YieldPhase { Update, FixedUpdate, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine coroutine, IEnumerator routine)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner && (c == coroutine || (routine != null && c.Root == routine))).ToList()) Finish(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList()) Finish(c);
        }

        private static void Finish(Coroutine c)
        {
            c.finished = true;
            coroutines.Remove(c);
        }

        private static void StepCoroutines(YieldPhase phase)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.finished || c.Phase != phase) continue;
                if (c.IsWaiting()) continue;
                Step(c);
            }
        }

        /// <summary>Runs a coroutine until its next yield that waits; a nested IEnumerator runs in place.</summary>
        private static void Step(Coroutine c)
        {
            while (!c.finished)
            {
                var top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Finish(c);
                    c.error = e;
                    if (c.owner != runner) Debug.LogException(e);
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.Wait(current);
                return;
            }
        }

        // ---- Invoke ----

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            timers.Add(new Timer { Owner = owner, Method = method, Due = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            timers.RemoveAll(t => ReferenceEquals(t.Owner, owner) && (method == null || t.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return timers.Any(t => ReferenceEquals(t.Owner, owner) && t.Method == method);
        }

        private static void RunTimers()
        {
            foreach (var timer in timers.Where(t => t.Due <= Time.time).ToList())
            {
                if (timer.Repeat > 0f) timer.Due += timer.Repeat; else timers.Remove(timer);
                if (timer.Action != null) { timer.Action(); continue; }
                if (timer.Owner == null) { timers.Remove(timer); continue; }
                if (!timer.Owner.isActiveAndEnabled && timer.Repeat > 0f) continue;
                Send(timer.Owner, timer.Method);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal Exception error;
        private object waitingFor;
        internal EngineStandIn.YieldPhase Phase { get; private set; }
        internal IEnumerator Root { get; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            Root = routine;
            stack.Push(routine);
        }

        internal void Wait(object instruction)
        {
            waitingFor = instruction;
            switch (instruction)
            {
                case WaitForSeconds w: w.due = Time.time + w.seconds; break;
                case WaitForSecondsRealtime r: r.due = Time.realtimeSinceStartup + r.seconds; break;
            }
            Phase = instruction is WaitForEndOfFrame ? EngineStandIn.YieldPhase.EndOfFrame
                : instruction is WaitForFixedUpdate ? EngineStandIn.YieldPhase.FixedUpdate
                : EngineStandIn.YieldPhase.Update;
        }

        internal bool IsWaiting()
        {
            switch (waitingFor)
            {
                case WaitForSeconds w: return Time.time < w.due;
                case WaitForSecondsRealtime r: return Time.realtimeSinceStartup < r.due;
                case CustomYieldInstruction custom: return custom.keepWaiting;
                case Coroutine other: return !other.finished;
                case AsyncOperation op: return !op.isDone;
                default: return false;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float due;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal float due;
        public float waitTime { get; set; }
        internal float seconds => waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < due;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public static class Time
    {
        private static float scale = 1f;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; } = EngineStandIn.FrameStep;
        public static float unscaledDeltaTime { get; private set; } = EngineStandIn.FrameStep;
        /// <summary>
        /// Unity smooths this over recent frames; here it is simply deltaTime, which stays constant
        /// while timeScale does.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        /// <summary>
        /// Setting this changes no step here, because FixedUpdate and physics use deltaTime; in
        /// Unity it sets the length of the fixed step.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = EngineStandIn.FrameStep;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float fixedTime => time;
        /// <summary>
        /// This counts FrameStep per frame rather than wall-clock seconds as in Unity, so
        /// WaitForSecondsRealtime(1) waits about 50 frames (1 / 0.02), however fast the frames
        /// really run.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - SceneManager.LastLoadTime;
        public static int frameCount { get; private set; }
        /// <summary>
        /// This value is only stored here; nothing clamps a frame to it, since every frame is
        /// FrameStep long, unlike Unity, which caps a long frame's deltaTime at this value.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale
        {
            get { return scale; }
            set
            {
                if (value < 0f) { Debug.LogError("Time.timeScale is out of range. The value cannot be less than 0."); return; }
                scale = value;
            }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * scale;
            time += deltaTime;
            unscaledTime += step;
            realtimeSinceStartup += step;
        }
    }
}
