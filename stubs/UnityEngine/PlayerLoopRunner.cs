// Stand-in for the engine's player loop (UnityEngine): the host calls RunFrame/Run to play frames: Start, Update, coroutines, LateUpdate, end of frame, destroys, with Time advancing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoopRunner
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        internal static readonly Stopwatch Clock = Stopwatch.StartNew();

        /// <summary>Set when the program called Application.Quit; Run stops then.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>True while coroutines, pending Starts, loads or destroys are left to run.</summary>
        public static bool HasWork
        {
            get
            {
                return running.Count > 0 || pendingDestroys.Count > 0 || operations.Count > 0
                       || GameObject.AllGameObjects.Any(go => go.activeInHierarchy && go.components.Any(c => c is MonoBehaviour && !c.started && ((Behaviour)c).enabled && Lifecycle.Has(c, "Start")));
            }
        }

        /// <summary>Runs frames until nothing is left to do or maxFrames have run, paced to Application.targetFrameRate when realTime is set. Returns the frames run.</summary>
        public static int Run(int maxFrames, bool realTime = true)
        {
            int frames = 0;
            while (frames < maxFrames && !QuitRequested)
            {
                var begin = Clock.Elapsed.TotalSeconds;
                RunFrame();
                frames++;
                if (!HasWork) break;
                if (realTime)
                {
                    var wait = FrameInterval() - (Clock.Elapsed.TotalSeconds - begin);
                    if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            return frames;
        }

        static double FrameInterval()
        {
            // A rate of 0 or below gives 60 here, while the engine then uses a platform default.
            var rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            return 1.0 / rate;
        }

        /// <summary>Plays one frame.</summary>
        public static void RunFrame()
        {
            Time.BeginFrame((float)FrameInterval());
            UpdateOperations();
            CallStarts();
            // No FixedUpdate or physics step runs in this loop, unlike the engine, which calls
            // FixedUpdate before Update.
            ForEachBehaviour("Update");
            ResumeCoroutines(Coroutine.WaitKind.NextFrame);
            ForEachBehaviour("LateUpdate");
            ResumeCoroutines(Coroutine.WaitKind.EndOfFrame);
            RunDestroys();
        }

        static IEnumerable<MonoBehaviour> ActiveBehaviours()
        {
            foreach (var go in GameObject.AllGameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    var b = c as MonoBehaviour;
                    if (b != null && !b.destroyed && b.enabled && b.awoken) yield return b;
                }
            }
        }

        static void CallStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var b in ActiveBehaviours())
                {
                    if (b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    any = true;
                    Lifecycle.Call(b, "Start");
                }
            }
        }

        // Start runs before a behaviour's first Update even when it was added during this frame.
        static void ForEachBehaviour(string message)
        {
            foreach (var b in ActiveBehaviours())
            {
                if (!b.isActiveAndEnabled) continue;
                if (!b.started) { b.started = true; Lifecycle.Call(b, "Start"); if (!b.isActiveAndEnabled) continue; }
                Lifecycle.Call(b, message);
            }
        }

        internal static void StartCoroutine(Coroutine coroutine)
        {
            running.Add(coroutine);
            coroutine.Step();
            if (coroutine.finished) running.Remove(coroutine);
        }

        internal static void Stopped(Coroutine coroutine) { running.Remove(coroutine); }

        static void ResumeCoroutines(Coroutine.WaitKind phase)
        {
            foreach (var c in running.ToArray())
            {
                if (c.finished) { running.Remove(c); continue; }
                if (c.ReadyIn(phase)) c.Step();
                if (c.finished) running.Remove(c);
            }
        }

        internal static void Track(AsyncOperation operation)
        {
            if (!operations.Contains(operation)) operations.Add(operation);
        }

        static void UpdateOperations()
        {
            foreach (var op in operations.ToArray())
            {
                op.Tick();
                if (op.isDone) operations.Remove(op);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (var entry in pendingDestroys.ToArray())
            {
                if (Time.time < entry.Value) continue;
                pendingDestroys.Remove(entry);
                Object.DestroyNow(entry.Key);
            }
        }
    }
}
