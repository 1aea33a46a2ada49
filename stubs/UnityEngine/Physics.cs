// Stand-in for the Unity 5 engine (UnityEngine): the small physics, camera, sound and particles that the scripts use.
// A Rigidbody that is not frozen moves under its velocity and gravity; contacts are reported by the host.
using System;

namespace UnityEngine
{
    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

    public enum ForceMode { Force = 0, Impulse = 1 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += mode == ForceMode.Impulse ? force / mass : force / mass * Time.Step;
        }

        internal void Step(float dt)
        {
            // Only FreezeAll stops a body; there are no per-axis freezes, and bodies never
            // collide, so they pass through colliders.
            if (constraints == RigidbodyConstraints.FreezeAll)
                return;
            if (useGravity)
                velocity += Physics.gravity * dt;
            transform.position += velocity * dt;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public Collider collider;
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class LayerMask
    {
        // The project's layers (Unity's tag manager): the host names the user layers
        public static readonly string[] mNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(mNames, layerName); }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
                if (NameToLayer(n) >= 0)
                    mask |= 1 << NameToLayer(n);
            return mask;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // Tests the boxes of the active colliders on the masked layers (their rotation is not taken into account)
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (BoxCollider box in Resources.FindObjectsOfTypeAll<BoxCollider>())
            {
                if (!box.gameObject.activeInHierarchy || (layerMask & (1 << box.gameObject.layer)) == 0)
                    continue;
                // Only BoxColliders are tested, parent scale is ignored and the center is not
                // scaled, and a ray starting inside a box hits it at distance 0, where Unity skips
                // colliders that contain the origin.
                Vector3 half = Vector3.Scale(box.size, box.transform.localScale) / 2;
                Vector3 c = box.transform.position + box.center;
                float tMin = 0, tMax = maxDistance;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
                    float d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
                    float lo = (axis == 0 ? c.x - half.x : axis == 1 ? c.y - half.y : c.z - half.z);
                    float hi = (axis == 0 ? c.x + half.x : axis == 1 ? c.y + half.y : c.z + half.z);
                    if (Math.Abs(d) < 1e-6f)
                        miss = o < lo || o > hi;
                    else
                    {
                        float t1 = (lo - o) / d, t2 = (hi - o) / d;
                        tMin = Math.Max(tMin, Math.Min(t1, t2));
                        tMax = Math.Min(tMax, Math.Max(t1, t2));
                        miss = tMin > tMax;
                    }
                }
                if (!miss && tMin < hitInfo.distance)
                    hitInfo = new RaycastHit { distance = tMin, point = ray.origin + ray.direction * tMin, collider = box };
            }
            return hitInfo.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        // A perspective camera: the point of the screen at distance z in front of the camera
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3((2 * p.x / Screen.width - 1) * tan * aspect * p.z, (2 * p.y / Screen.height - 1) * tan * p.z, p.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Only prints a line; no sound plays.
        /// </summary>
        public void Play() { Console.WriteLine("ENGINE: sound " + name); }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Only prints a line; nothing is emitted.
        /// </summary>
        public void Play() { Console.WriteLine("ENGINE: particles " + name); }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, float> mFloats = new System.Collections.Generic.Dictionary<string, float>();

        public float GetFloat(string propertyName) { return mFloats.TryGetValue(propertyName, out float v) ? v : 0; }
        public void SetFloat(string propertyName, float value) { mFloats[propertyName] = value; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }
}
