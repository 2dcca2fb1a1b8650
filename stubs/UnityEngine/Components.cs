// Stand-in for UnityEngine's built-in components: renderers, MeshFilter, AudioSource (play state over
// the clip's length), Camera (perspective projection from its transform), GUIText, colliders with world
// bounds (triggers are found by the frame loop) and CharacterController. Not Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        public bool enabled = true;
        public Material material
        {
            get
            {
                if (m_materials.Length == 0) m_materials = new[] { new Material((Shader)null) };
                return m_materials[0];
            }
            set { if (m_materials.Length == 0) m_materials = new[] { value }; else m_materials[0] = value; }
        }
        /// <summary>
        /// Unlike Unity, material returns the shared instance and not a per-renderer copy, so both
        /// properties refer to one object.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return m_materials; } set { m_materials = value; } }
        public Material[] sharedMaterials { get { return m_materials; } set { m_materials = value; } }

        // Seen when enabled and inside the view of an enabled camera.
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                foreach (Camera c in Camera.allCameras)
                {
                    // Only the transform's position is tested against each camera's viewport, not
                    // the renderer's bounds as in Unity.
                    Vector3 v = c.WorldToViewportPoint(transform.position);
                    if (v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
                }
                return false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Unity's mesh getter duplicates the shared mesh; here it returns sharedMesh itself, and
        /// creates an empty one when it is null.
        /// </summary>
        public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        bool m_playing;
        float m_startTime;

        internal override void EngineAwake() { if (playOnAwake && clip != null) Play(); }

        public void Play()
        {
            if (clip == null) return;
            m_playing = true;
            m_startTime = Time.time;
        }
        public void Stop() { m_playing = false; }
        public void Pause() { m_playing = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>
        /// Nothing plays here and the volume scale is ignored, while Unity plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; }
        /// <summary>Not Unity API: the clip of the last PlayOneShot, for the host to read.</summary>
        public AudioClip lastOneShot;

        // Playing until the clip has run its length at this pitch, or for ever when looped.
        public bool isPlaying
        {
            get
            {
                if (!m_playing || clip == null) return false;
                return loop || (Time.time - m_startTime) * Mathf.Abs(pitch) < clip.length;
            }
        }
    }

    public sealed class GUIText : Behaviour
    {
        public string text = "";
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
        public bool orthographic;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        float? m_aspect;

        public float aspect { get { return m_aspect ?? (float)Screen.width / Screen.height; } set { m_aspect = value; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }
        public static Camera[] allCameras
        {
            get { return (from g in EngineHost.SceneObjects() where g.activeInHierarchy from c in g.components.OfType<Camera>() where c.m_enabled && !c.destroyed select c).ToArray(); }
        }

        // Half the view's height at distance z in front of the camera.
        float HalfHeight(float z) { return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // The world box around a local box, through the transform.
        internal Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 e = size * 0.5f;
            Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        public override Bounds bounds { get { return WorldBox(center, size); } }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public override Bounds bounds { get { return WorldBox(center, Vector3.one * radius * 2f); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        public override Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.one * radius * 2f;
                size[direction] = Mathf.Max(height, radius * 2f);
                return WorldBox(center, size);
            }
        }
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public override Bounds bounds
        {
            get { return sharedMesh == null ? base.bounds : WorldBox(sharedMesh.bounds.center, sharedMesh.bounds.size); }
        }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    /// <summary>Integrated each fixed step: gravity, forces, drag; it stops where it first touches a collider.</summary>
    public sealed class Rigidbody : Component
    {
        public bool freezeRotation, isKinematic, useGravity = true;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public Vector3 velocity, angularVelocity;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode) { velocity += Change(force, mode); }
        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
        public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity += Change(torque, mode); }

        Vector3 Change(Vector3 v, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return v * (Time.fixedDeltaTime / mass);
                case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
                case ForceMode.Impulse: return v / mass;
                default: return v;
            }
        }

        internal void Step(float dt)
        {
            if (isKinematic) return;
            if (useGravity) velocity += Physics.gravity * dt;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
            transform.position += velocity * dt;
            if (!freezeRotation && angularVelocity.sqrMagnitude > 0f)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity.normalized) * transform.rotation;
        }
    }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public sealed class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f, height = 2f, slopeLimit = 45f;
        public CollisionFlags collisionFlags { get; private set; }
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }

        public override Bounds bounds
        {
            get { return WorldBox(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f)); }
        }

        // Moves without obstacles; the velocity is the last move over its frame.
        public CollisionFlags Move(Vector3 motion)
        {
            // isGrounded and collisionFlags are never set here, so they stay false and None, while
            // Unity fills them from the contacts of the move.
            transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            return CollisionFlags.None;
        }
    }
}
