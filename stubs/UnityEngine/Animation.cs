// Stand-in for the engine's animation types (UnityEngine): Animator, legacy Animation, curves and clips; they hold values and animate nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    // A curve through its keys, Hermite-interpolated with the keys' tangents.
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] keyList = new Keyframe[0];

        public float Evaluate(float time)
        {
            if (keyList.Length == 0) return 0f;
            if (time <= keyList[0].time) return keyList[0].value;
            var last = keyList[keyList.Length - 1];
            if (time >= last.time) return last.value;
            for (int i = 0; i < keyList.Length - 1; i++)
            {
                var a = keyList[i];
                var b = keyList[i + 1];
                if (time > b.time) continue;
                var dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                var t = (time - a.time) / dt;
                var t2 = t * t;
                var t3 = t2 * t;
                return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                       + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return last.value;
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        /// <summary>
        /// SampleAnimation does nothing here; Unity poses the object's animated properties at the
        /// given time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class RuntimeAnimatorController : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time;
        internal float clipLength;

        /// <summary>
        /// Both hashes return the same value here; in Unity fullPathHash covers the layer-qualified
        /// path, so it differs from shortNameHash.
        /// </summary>
        public int fullPathHash { get { return hash; } }
        public int shortNameHash { get { return hash; } }
        public float normalizedTime { get { return clipLength > 0f ? time / clipLength : 0f; } }
        /// <summary>
        /// loop is always false here; Unity reports whether the state's motion loops.
        /// </summary>
        public bool loop { get { return false; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == hash; }
    }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    // Holds parameters. No controller data is loaded here: the current state is the one last played (none at first); it
    // restarts on each Play or trigger and runs for one second of game time.
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        int stateHash;
        float stateStart;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (var c in name ?? "") { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { parameters[id] = value; }
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { parameters[id] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(StringToHash(name), out v) && v is int ? (int)v : 0; }
        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { parameters[id] = true; stateStart = Time.time; }
        public void ResetTrigger(string name) { parameters.Remove(StringToHash(name)); }

        public void Play(int stateNameHash) { stateHash = stateNameHash; stateStart = Time.time; }

        /// <summary>
        /// layerIndex is ignored, so every layer reports this one state; Unity keeps a separate
        /// state per layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { hash = stateHash, time = Time.time - stateStart, clipLength = 1f };
        }

        /// <summary>
        /// No transitions run here, so GetNextAnimatorStateInfo gives the default and
        /// IsInTransition is always false; Unity reports the state a layer blends toward.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }

        public bool IsInTransition(int layerIndex) { return false; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationState
    {
        internal readonly string name;

        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }

        public AnimationClip clip { get; }
        public float length { get { return clip == null ? 0f : clip.length; } }
    }

    // Legacy animation component: keeps its clips; a played clip counts as playing until its length of game time has passed.
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        AnimationState playing;
        float playStart;

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState(clip, newName));
        }

        public bool IsPlaying(string name) { return playing != null && playing.name == name && Time.time - playStart < playing.length; }

        public bool Play(string animation, PlayMode mode)
        {
            var state = this[animation];
            if (state == null) return false;
            playing = state;
            playStart = Time.time;
            return true;
        }

        public void Stop() { playing = null; }

        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
    }

    public sealed class TextAsset : Object
    {
        /// <summary>
        /// text is always empty here, so bytes is too; Unity returns the imported file's contents.
        /// </summary>
        public string text { get; } = "";
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }
}
