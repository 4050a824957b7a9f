// Stand-in for the engine's coroutines and yield instructions (UnityEngine): Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitUntil, WaitWhile, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    // A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind { NextFrame, EndOfFrame }

        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly IEnumerator root;
        internal bool finished;
        object waitingOn;
        int yieldFrame;
        float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine) { return ReferenceEquals(root, routine); }

        internal void Stop()
        {
            if (finished) return;
            finished = true;
            owner.coroutines.Remove(this);
            PlayerLoopRunner.Stopped(this);
        }

        internal bool ReadyIn(WaitKind phase)
        {
            if (finished) return false;
            var w = waitingOn;
            if (w is WaitForEndOfFrame) return phase == WaitKind.EndOfFrame;
            if (phase != WaitKind.NextFrame) return false;
            // yield return WaitForFixedUpdate resumes here on the next frame, the same as yield
            // return null, whereas Unity resumes it after the next physics FixedUpdate.
            if (w == null || w is WaitForFixedUpdate) return Time.frameCount > yieldFrame;
            if (w is WaitForSeconds) return Time.time >= resumeTime;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= resumeTime;
            var c = w as Coroutine;
            if (c != null) return c.finished;
            var op = w as AsyncOperation;
            if (op != null) return op.isDone;
            var custom = w as CustomYieldInstruction;
            if (custom != null) return !custom.keepWaiting;
            return Time.frameCount > yieldFrame;
        }

        internal void Step()
        {
            while (!finished)
            {
                if (!Object.IsAlive(owner)) { Stop(); return; }
                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, owner);
                    Stop();
                    return;
                }
                if (finished) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator && !(current is CustomYieldInstruction))
                {
                    stack.Push((IEnumerator)current);
                    continue;
                }
                waitingOn = current;
                yieldFrame = Time.frameCount;
                var seconds = current as WaitForSeconds;
                if (seconds != null) resumeTime = Time.time + seconds.seconds;
                var realtime = current as WaitForSecondsRealtime;
                if (realtime != null) resumeTime = Time.realtimeSinceStartup + realtime.waitTime;
                var op = current as AsyncOperation;
                if (op != null && op.isDone) { waitingOn = null; }
                var custom = current as CustomYieldInstruction;
                if (custom != null && !custom.keepWaiting) { waitingOn = null; }
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float endTime = -1f;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (endTime < 0f) endTime = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < endTime) return true;
                endTime = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return predicate(); } }
    }

    // An operation that the player loop finishes over frames (scene loads, web requests, resource loads).
    public class AsyncOperation : YieldInstruction
    {
        bool done;
        internal Func<bool> work;
        internal Action onComplete;

        public AsyncOperation() { }

        internal AsyncOperation(Func<bool> work, Action onComplete)
        {
            this.work = work;
            this.onComplete = onComplete;
            allowSceneActivation = true;
            PlayerLoopRunner.Track(this);
        }

        public bool isDone { get { return done; } }

        public float progress
        {
            // While the operation runs, progress is a fixed 0.5, or 0.9 when allowSceneActivation
            // is false, instead of Unity's real loading fraction from 0 to 1.
            get { return done ? 1f : allowSceneActivation ? 0.5f : 0.9f; }
        }

        public int priority { get; set; }

        public bool allowSceneActivation { get; set; }

        public event Action<AsyncOperation> completed
        {
            add { if (done) value(this); else completedHandlers += value; }
            remove { completedHandlers -= value; }
        }

        Action<AsyncOperation> completedHandlers;

        internal void Tick()
        {
            if (done) return;
            if (work != null && !work()) return;
            Complete();
        }

        internal void Complete()
        {
            if (done) return;
            onComplete?.Invoke();
            done = true;
            completedHandlers?.Invoke(this);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;

        /// <summary>
        /// The work delegate always reports done and the asset is given up front, so the request
        /// finishes on its first player-loop tick, whereas Unity loads the asset in the background
        /// over a number of frames.
        /// </summary>
        internal ResourceRequest(Object asset) : base(() => true, null) { loaded = asset; }

        public Object asset { get { return loaded; } }
    }
}
