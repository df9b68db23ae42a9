// Stand-in of the Unity engine's animation: Animator, controllers, clips, avatars and humanoid
// bones, and AnimationCurve with Unity's curve math. No animation plays: an Animator keeps the
// parameters set on it (a Get returns what the Set stored) and finds a humanoid bone as the
// descendant named like it; IK and layer calls do nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    /// <summary>Keys joined by cubic Hermite segments from their tangents, as Unity evaluates them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set { m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList(); }
        }

        public int length => m_Keys.Count;
        public Keyframe this[int index] => m_Keys[index];

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        /// <summary>Replaces the key at index and keeps the keys in time order; returns the key's new index.</summary>
        public int MoveKey(int index, Keyframe key)
        {
            // Unity keeps the old key's time when another key already sits at key.time; this stub
            // inserts the key anyway, after any keys with the same time.
            m_Keys.RemoveAt(index);
            int at = m_Keys.FindIndex(k => k.time > key.time);
            if (at < 0) at = m_Keys.Count;
            m_Keys.Insert(at, key);
            return at;
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            var first = m_Keys[0];
            var last = m_Keys[m_Keys.Count - 1];
            if (m_Keys.Count == 1) return first.value;
            float span = last.time - first.time;
            if (time < first.time) time = Wrap(time, first.time, span, preWrapMode);
            else if (time > last.time) time = Wrap(time, first.time, span, postWrapMode);

            int i = 1;
            while (i < m_Keys.Count - 1 && m_Keys[i].time < time) i++;
            var k0 = m_Keys[i - 1];
            var k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = Mathf.Clamp01((time - k0.time) / dt);
            float t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
                + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
        }

        private static float Wrap(float time, float start, float span, WrapMode mode)
        {
            switch (mode)
            {
                case WrapMode.Loop: return start + Mathf.Repeat(time - start, span);
                case WrapMode.PingPong: return start + Mathf.PingPong(time - start, span);
                default: return Mathf.Clamp(time, start, start + span);
            }
        }
    }

    /// <summary>
    /// In Unity the length is read-only and comes from the clip's contents; here it is a settable
    /// value that starts at 1.
    /// </summary>
    public class AnimationClip : Object
    {
        /// <summary>Seconds the clip lasts.</summary>
        public float length { get; set; } = 1f;
    }

    public class Avatar : Object { }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>
        /// Unity's animationClips is read-only and lists the clips the controller's states use;
        /// here the list is whatever was set.
        /// </summary>
        [SerializeField] private AnimationClip[] m_AnimationClips = new AnimationClip[0];

        /// <summary>The clips the controller's states play.</summary>
        public virtual AnimationClip[] animationClips { get { return m_AnimationClips.ToArray(); } set { m_AnimationClips = value?.ToArray() ?? new AnimationClip[0]; } }
    }

    /// <summary>Replaces clips of a controller by name; an unset name gives the original clip.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        [SerializeField] private List<string> m_OverrideNames = new List<string>();
        [SerializeField] private List<AnimationClip> m_OverrideClips = new List<AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public override AnimationClip[] animationClips { get { return runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0]; } }

        public AnimationClip this[string name]
        {
            get
            {
                int i = m_OverrideNames.IndexOf(name);
                if (i >= 0 && m_OverrideClips[i] != null) return m_OverrideClips[i];
                return animationClips.FirstOrDefault(c => c != null && c.name == name);
            }
            set
            {
                int i = m_OverrideNames.IndexOf(name);
                if (i >= 0) m_OverrideClips[i] = value;
                else { m_OverrideNames.Add(name); m_OverrideClips.Add(value); }
            }
        }

        /// <summary>Fills the list with each original clip and its override (null when none).</summary>
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (var clip in animationClips.Where(c => c != null))
            {
                int i = m_OverrideNames.IndexOf(clip.name);
                overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(clip, i >= 0 ? m_OverrideClips[i] : null));
            }
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (var pair in overrides)
            {
                if (pair.Key != null) this[pair.Key.name] = pair.Value;
            }
        }
    }

    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }
    public enum AvatarIKHint { LeftKnee = 0, RightKnee = 1, LeftElbow = 2, RightElbow = 3 }

    public enum HumanBodyBones
    {
        Hips = 0, LeftUpperLeg = 1, RightUpperLeg = 2, LeftLowerLeg = 3, RightLowerLeg = 4, LeftFoot = 5, RightFoot = 6,
        Spine = 7, Chest = 8, Neck = 9, Head = 10, LeftShoulder = 11, RightShoulder = 12, LeftUpperArm = 13, RightUpperArm = 14,
        LeftLowerArm = 15, RightLowerArm = 16, LeftHand = 17, RightHand = 18, LeftToes = 19, RightToes = 20, LeftEye = 21, RightEye = 22, Jaw = 23,
        LeftThumbProximal = 24, LeftThumbIntermediate = 25, LeftThumbDistal = 26, LeftIndexProximal = 27, LeftIndexIntermediate = 28, LeftIndexDistal = 29,
        LeftMiddleProximal = 30, LeftMiddleIntermediate = 31, LeftMiddleDistal = 32, LeftRingProximal = 33, LeftRingIntermediate = 34, LeftRingDistal = 35,
        LeftLittleProximal = 36, LeftLittleIntermediate = 37, LeftLittleDistal = 38, RightThumbProximal = 39, RightThumbIntermediate = 40, RightThumbDistal = 41,
        RightIndexProximal = 42, RightIndexIntermediate = 43, RightIndexDistal = 44, RightMiddleProximal = 45, RightMiddleIntermediate = 46, RightMiddleDistal = 47,
        RightRingProximal = 48, RightRingIntermediate = 49, RightRingDistal = 50, RightLittleProximal = 51, RightLittleIntermediate = 52, RightLittleDistal = 53,
        UpperChest = 54, LastBone = 55
    }

    /// <summary>The state an Animator is in; with no playback it is the empty state at time 0.</summary>
    public struct AnimatorStateInfo
    {
        public float normalizedTime => 0f;
        public bool IsTag(string tag) { return false; }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Unity accepts only parameters that the controller defines and warns on other names; this
        /// stub stores any id it is given.
        /// </summary>
        [NonSerialized] private Dictionary<int, object> parameters;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }

        private Dictionary<int, object> Parameters => parameters ?? (parameters = new Dictionary<int, object>());

        /// <summary>A stable hash of the name (FNV-1a), the same on every call.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                // These values need not equal the ones Unity's StringToHash returns, so an id must
                // come from this method rather than be written as a number.
                uint hash = 2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return (int)hash;
            }
        }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { Parameters[id] = value; }
        /// <summary>
        /// Unity eases the value toward its target over dampTime; this stub sets it at once and
        /// ignores both times.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value, float dampTime, float deltaTime) { SetFloat(id, value); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Parameters[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return Parameters.TryGetValue(id, out var v) && v is bool b && b; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { Parameters[id] = value; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        /// <summary>
        /// Unity clears a trigger when a transition consumes it; here the trigger stays true until
        /// ResetTrigger.
        /// </summary>
        public void SetTrigger(int id) { Parameters[id] = true; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { Parameters[id] = false; }

        /// <summary>The controller has no layers here: every name gives -1.</summary>
        public int GetLayerIndex(string layerName) { return -1; }
        public void SetLayerWeight(int layerIndex, float weight) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return default; }

        /// <summary>The descendant named like the bone, or null when the animator has no avatar or no such child.</summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (humanBoneId < 0 || humanBoneId >= HumanBodyBones.LastBone) throw new IndexOutOfRangeException("humanBoneId");
            if (avatar == null) return null;
            // Unity finds the bone through the avatar's humanoid mapping, whatever the child is
            // named. Here a child must carry the enum name, such as LeftHand, and any non-null
            // avatar will do.
            string boneName = humanBoneId.ToString();
            return GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == boneName);
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition) { }
        public void SetIKHintPositionWeight(AvatarIKHint hint, float value) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight, float bodyWeight = 0f) { }
    }
}
