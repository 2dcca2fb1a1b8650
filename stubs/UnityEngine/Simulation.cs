// Stand-in for UnityEngine's animation (Animation, AnimationState, AnimationClip: play state over blank clips
// of a given length), legacy particles (ParticleEmitter, Particle), plain physics (Physics.Raycast against
// the enabled colliders' world boxes, RaycastHit, Collision), NavMeshAgent (walks straight to its
// destination), AudioListener, TextAsset and SystemInfo. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationBlendMode { Blend, Additive }
    public enum PlayMode { StopSameLayer, StopAll }

    public sealed class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
    }

    [Serializable]
    public sealed class AnimationState
    {
        internal bool playing;
        internal readonly List<Transform> mixingTransforms = new List<Transform>();
        public string name;
        public AnimationClip clip;
        public float speed = 1f, time, weight = 1f;
        public int layer;
        public bool enabled;
        public WrapMode wrapMode;
        public AnimationBlendMode blendMode;
        public float length { get { return clip == null ? 0f : clip.length; } }
        public void AddMixingTransform(Transform mix) { AddMixingTransform(mix, true); }
        /// <summary>
        /// The transform is only recorded: neither the list nor recursive affects playback here.
        /// Unity limits the state to the given transforms and, when recursive, to their children.
        /// </summary>
        public void AddMixingTransform(Transform mix, bool recursive) { mixingTransforms.Add(mix); }
    }

    /// <summary>Clips play by name; a state runs its clip's length at its speed, looped ones and ClampForever ones go on.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        // Not readonly: an Instantiate copies the clips (each state copied) as Unity copies a prefab's animations.
        List<AnimationState> m_states = new List<AnimationState>();
        public AnimationClip clip;
        public WrapMode wrapMode;
        public bool playAutomatically = true;

        public AnimationState this[string name] { get { return m_states.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return m_states.ToList().GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_states.RemoveAll(s => s.name == newName);
            m_states.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip.wrapMode });
        }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState s in m_states)
                if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) s.playing = s.enabled = false;
            state.playing = state.enabled = true;
            state.time = 0f;
            return true;
        }
        public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
        /// <summary>
        /// fadeLength is ignored. The state starts at once from time 0, and Play stops the others
        /// on its layer, or all of them with StopAll, where Unity blends the weights over
        /// fadeLength.
        /// </summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            AnimationState state = this[animation];
            if (state == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return; }
            if (state.playing) return;
            Play(animation, mode);
        }
        public void Stop() { foreach (AnimationState s in m_states) s.playing = s.enabled = false; }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.playing = s.enabled = false; }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playing; }
        public bool isPlaying { get { return m_states.Any(s => s.playing); } }

        internal override void EngineUpdate(float deltaTime)
        {
            if (!m_enabled) return;
            foreach (AnimationState s in m_states.Where(s => s.playing))
            {
                s.time += deltaTime * s.speed;
                WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                if (s.time >= s.length && mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever)
                    s.playing = s.enabled = false;
            }
        }
    }

    public struct Particle
    {
        public Vector3 position, velocity;
        public float energy, startEnergy, size, rotation, angularVelocity;
        public Color color;
    }

    /// <summary>Legacy particles: emitted particles live for their energy in seconds.</summary>
    public class ParticleEmitter : Component
    {
        List<Particle> m_particles = new List<Particle>();
        /// <summary>
        /// emit and these ranges are not used here, so particles appear only through Emit. Unity's
        /// legacy emitter spawns particles by itself each frame while emit is on.
        /// </summary>
        public bool emit = true;
        public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f;

        public Particle[] particles { get { return m_particles.ToArray(); } set { m_particles = value.ToList(); } }
        public int particleCount { get { return m_particles.Count; } }
        public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color, float rotation, float angularVelocity)
        {
            m_particles.Add(new Particle { position = pos, velocity = velocity, size = size, energy = energy, startEnergy = energy, color = color, rotation = rotation, angularVelocity = angularVelocity });
        }

        internal override void EngineUpdate(float deltaTime)
        {
            for (int i = 0; i < m_particles.Count; i++)
            {
                Particle p = m_particles[i];
                p.energy -= deltaTime;
                p.position += p.velocity * deltaTime;
                m_particles[i] = p;
            }
            m_particles.RemoveAll(p => p.energy <= 0f);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.GetComponent<Rigidbody>(); } }
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        static readonly HashSet<long> s_contacts = new HashSet<long>();

        // Moves the bodies; a body whose collider comes to touch another solid collider stops there,
        // and both get OnCollisionEnter.
        internal static void Step(float dt)
        {
            List<Collider> solids = Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>().Where(c => c.enabled && !c.isTrigger).ToList();
            var now = new HashSet<long>();
            foreach (Rigidbody body in Object.FindObjectsOfType(typeof(Rigidbody)).Cast<Rigidbody>().ToList())
            {
                Vector3 before = body.transform.position;
                body.Step(dt);
                foreach (Collider mine in body.GetComponents<Collider>().Where(c => c.enabled && !c.isTrigger))
                    foreach (Collider other in solids)
                    {
                        if (other.gameObject == body.gameObject || !mine.bounds.Intersects(other.bounds)) continue;
                        long key = ((long)mine.instanceId << 32) | (uint)other.instanceId;
                        now.Add(key);
                        if (s_contacts.Contains(key)) continue;
                        if (!body.isKinematic) { body.transform.position = before; body.velocity = Vector3.zero; }
                        mine.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = other }, SendMessageOptions.DontRequireReceiver);
                        other.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = mine }, SendMessageOptions.DontRequireReceiver);
                    }
            }
            s_contacts.Clear();
            s_contacts.UnionWith(now);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }

        // The nearest enabled collider (not a trigger) on the layers of the mask whose world box the ray enters;
        // as in Unity, a collider the ray starts inside is not hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>())
            {
                if (!c.enabled || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0 || c.bounds.Contains(ray.origin)) continue;
                float enter;
                Vector3 normal;
                if (!Enter(c.bounds, ray, out enter, out normal) || enter > distance || (found && enter >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { point = ray.GetPoint(enter), normal = normal, distance = enter, collider = c };
                found = true;
            }
            return found;
        }

        // Slab test of a ray against a box: where the ray enters it and the face normal there.
        static bool Enter(Bounds b, Ray ray, out float enter, out Vector3 normal)
        {
            float tMin = 0f, tMax = float.MaxValue;
            normal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = ray.origin[axis], d = ray.direction[axis], min = b.min[axis], max = b.max[axis];
                if (Mathf.Abs(d) < 1e-8f) { if (o < min || o > max) { enter = 0; return false; } continue; }
                float t1 = (min - o) / d, t2 = (max - o) / d;
                float sign = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
                if (t1 > tMin) { tMin = t1; normal = Vector3.zero; normal[axis] = sign; }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) { enter = 0; return false; }
            }
            enter = tMin;
            if (normal == Vector3.zero) normal = -ray.direction;
            return true;
        }
    }

    /// <summary>Walks straight toward its destination at its speed.</summary>
    public sealed class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, stoppingDistance;
        public Vector3 destination { get; set; }
        public Vector3 velocity { get; private set; }
        bool m_stopped = true;

        /// <summary>
        /// Always true here, where Unity returns false when the path cannot be requested.
        /// </summary>
        public bool SetDestination(Vector3 target) { destination = target; m_stopped = false; return true; }
        public void Stop() { m_stopped = true; velocity = Vector3.zero; }

        internal override void EngineUpdate(float deltaTime)
        {
            if (!m_enabled || m_stopped) { velocity = Vector3.zero; return; }
            Vector3 to = destination - transform.position;
            // Height is dropped, so the agent moves only across the horizontal plane and keeps its
            // own y. Unity keeps the agent on the NavMesh surface.
            to.y = 0f;
            if (to.magnitude <= Mathf.Max(stoppingDistance, 1e-3f)) { velocity = Vector3.zero; return; }
            // The agent moves at full speed from the first frame, where Unity's agent accelerates.
            // A remaining distance shorter than one step is covered exactly, which puts the agent
            // on the destination's x and z.
            Vector3 step = to.magnitude > speed * deltaTime ? to.normalized * speed * deltaTime : to;
            velocity = deltaTime > 0f ? step / deltaTime : Vector3.zero;
            transform.position += step;
        }
    }

    public sealed class AudioListener : Behaviour { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A new value on each run here, unlike Unity, which gives the same identifier on a device
        /// across runs.
        /// </summary>
        public static string deviceUniqueIdentifier = Guid.NewGuid().ToString("N");
    }
}
