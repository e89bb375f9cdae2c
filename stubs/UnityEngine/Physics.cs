// Stand-in for Unity's physics (not PhysX): rigidbodies integrated each fixed step, box colliders,
// the corners of a body's box pushed out of other boxes with contact impulses, collision messages
// and raycasts against boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's four ForceMode values; Acceleration and VelocityChange are absent.
    /// </summary>
    public enum ForceMode { Force, Impulse }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal Vector3 half => Vector3.Scale(size, transform.lossyScale) * 0.5f;
        internal Vector3 worldCenter => transform.TransformPoint(center);

        /// <summary>The point in the box's frame, and whether it lies inside.</summary>
        internal bool Contains(Vector3 point, out Vector3 local)
        {
            local = Quaternion.Inverse(transform.rotation) * (point - worldCenter);
            Vector3 h = half;
            return Mathf.Abs(local.x) < h.x && Mathf.Abs(local.y) < h.y && Mathf.Abs(local.z) < h.z;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        internal float depth;
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public Collider collider;
        public ContactPoint[] contacts;
    }

    /// <summary>
    /// Carries only the distance; Unity's RaycastHit also gives the point, normal and collider that
    /// were hit.
    /// </summary>
    public struct RaycastHit
    {
        public float distance;
    }

    public class Rigidbody : Component
    {
        public float mass = 1, drag, angularDrag = 0.05f, maxAngularVelocity = 7;
        public bool useGravity = true;
        Vector3 linear, angular;
        bool sleeping;
        HashSet<Collider> touching = new HashSet<Collider>();

        public Vector3 velocity { get { return linear; } set { linear = value; sleeping = false; } }
        public Vector3 angularVelocity { get { return angular; } set { angular = value; sleeping = false; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>Stays still until a force, a velocity or a contact wakes it.</summary>
        public void Sleep() { sleeping = true; linear = angular = Vector3.zero; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += Change(force, mode, f => f / mass);

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += Change(torque, mode, InverseInertia);

        static Vector3 Change(Vector3 v, ForceMode mode, System.Func<Vector3, Vector3> perMass) =>
            mode == ForceMode.Force ? perMass(v) * Time.fixedDeltaTime : perMass(v);

        /// <summary>A solid box the size of the body's box collider.</summary>
        Vector3 InverseInertia(Vector3 torque)
        {
            BoxCollider box = GetComponent<BoxCollider>();
            Vector3 s = box ? Vector3.Scale(box.size, transform.lossyScale) : Vector3.one;
            Vector3 local = Quaternion.Inverse(rotation) * torque;
            float k = 12 / mass;
            local = new Vector3(local.x * k / (s.y * s.y + s.z * s.z), local.y * k / (s.x * s.x + s.z * s.z), local.z * k / (s.x * s.x + s.y * s.y));
            return rotation * local;
        }

        internal void Step(float dt, List<BoxCollider> boxes)
        {
            if (sleeping) return;
            if (useGravity) linear += Physics.gravity * dt;
            linear *= Mathf.Clamp01(1 - drag * dt);
            angular *= Mathf.Clamp01(1 - angularDrag * dt);
            if (angular.magnitude > maxAngularVelocity) angular = angular.normalized * maxAngularVelocity;
            transform.position += linear * dt;
            if (angular.magnitude > 0)
                transform.rotation = (Quaternion.AngleAxis(angular.magnitude * dt * Mathf.Rad2Deg, angular) * transform.rotation).normalized;

            BoxCollider hull = GetComponent<BoxCollider>();
            if (!hull) return;
            var now = new HashSet<Collider>();
            Vector3 before = linear;
            foreach (BoxCollider box in boxes)
            {
                if (box.transform.IsPartOf(transform)) continue;
                ContactPoint[] contacts = Corners(hull).Select(p => Contact(box, p)).Where(c => c.depth > 0).ToArray();
                if (contacts.Length == 0) continue;
                now.Add(box);
                ContactPoint deepest = contacts.OrderByDescending(c => c.depth).First();
                Resolve(contacts, deepest.normal);
                transform.position += deepest.normal * deepest.depth;
                var collision = new Collision { collider = box, relativeVelocity = -before, contacts = contacts };
                string message = touching.Contains(box) ? "OnCollisionStay" : "OnCollisionEnter";
                // Only the moving body's behaviours are told here; Unity also sends the collision
                // message to the other collider's object.
                foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToArray())
                    Host.Send(b, message, collision);
            }
            // Boxes that stop touching get no message here; Unity sends OnCollisionExit for them.
            touching = now;
        }

        static IEnumerable<Vector3> Corners(BoxCollider box)
        {
            for (int i = 0; i < 8; i++)
                yield return box.transform.TransformPoint(box.center + Vector3.Scale(box.size * 0.5f,
                    new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
        }

        /// <summary>A corner inside the box leaves through the nearest face.</summary>
        static ContactPoint Contact(BoxCollider box, Vector3 point)
        {
            if (!box.Contains(point, out Vector3 local)) return default;
            Vector3 h = box.half, normal = Vector3.zero;
            float depth = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float d = h[axis] - Mathf.Abs(local[axis]);
                if (d >= depth) continue;
                depth = d;
                normal = new Vector3(axis == 0 ? 1 : 0, axis == 1 ? 1 : 0, axis == 2 ? 1 : 0) * (local[axis] < 0 ? -1 : 1);
            }
            return new ContactPoint { point = point, normal = box.transform.rotation * normal, depth = depth };
        }

        /// <summary>One impulse at the middle of the corners inside, so that a flat contact stops the
        /// body and a corner or an edge turns it.</summary>
        void Resolve(ContactPoint[] contacts, Vector3 normal)
        {
            Vector3 r = contacts.Aggregate(Vector3.zero, (sum, c) => sum + c.point) / contacts.Length - transform.position;
            float into = Vector3.Dot(linear + Vector3.Cross(angular, r), normal);
            if (into >= 0) return;
            Vector3 turn = InverseInertia(Vector3.Cross(r, normal));
            float impulse = -into / (1 / mass + Vector3.Dot(Vector3.Cross(turn, r), normal));
            linear += normal * (impulse / mass);
            angular += turn * impulse;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>
        /// A mask of -1 tests every layer; Unity's default mask leaves out the Ignore Raycast
        /// layer.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) =>
            Raycast(origin, direction, out _, maxDistance, -1);

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, -1);

        /// <summary>The nearest box the ray enters; a box that holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            bool found = false;
            foreach (BoxCollider box in Boxes())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Quaternion inverse = Quaternion.Inverse(box.transform.rotation);
                Vector3 o = inverse * (origin - box.worldCenter), d = inverse * direction.normalized, h = box.half;
                float enter = float.MinValue, exit = float.MaxValue;
                for (int i = 0; i < 3; i++)
                {
                    if (Mathf.Abs(d[i]) < 1e-7f) { if (Mathf.Abs(o[i]) > h[i]) exit = float.MinValue; continue; }
                    float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                    enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (enter > exit || enter < 0 || enter > maxDistance || (found && enter >= hit.distance)) continue;
                found = true;
                hit = new RaycastHit { distance = enter };
            }
            return found;
        }

        static List<BoxCollider> Boxes() => Object.FindObjectsOfType<BoxCollider>().ToList();

        internal static void Simulate(float dt)
        {
            List<BoxCollider> boxes = Boxes();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                body.Step(dt, boxes);
        }
    }
}
