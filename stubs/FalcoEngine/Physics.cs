// Stands in for FalcoEngine's physics (Rigidbody, Physics.Raycast, RaycastHit): axis-aligned boxes, gravity,
// resting on what is below, pushing apart and trading speed when two moving bodies meet, rolling friction.
using System;
using System.Collections.Generic;

namespace FalcoEngine
{
    public class Rigidbody : Component
    {
        internal Vector3 velocity;

        /// <summary>Setting it is printed (a shot).</summary>
        public Vector3 linearVelocity
        {
            get => velocity;
            set
            {
                velocity = value;
                Host.Print("[body] " + gameObject.name + " moves " + value);
            }
        }

        public Quaternion rotation
        {
            get => transform.localRotation;
            set => transform.localRotation = value;
        }

        /// <summary>A static body never moves.</summary>
        public bool isStatic { get; set; }

        /// <summary>Box size, centred on the object.</summary>
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);

        /// <summary>
        /// The collision box here is always axis-aligned and sized only by size, so it ignores the
        /// object's rotation and the transform's scale, unlike an engine's physics collider, which
        /// turns and scales with its object.
        /// </summary>
        internal Vector3 Min => transform.position - size * 0.5f;
        internal Vector3 Max => transform.position + size * 0.5f;
    }

    public struct RaycastHit
    {
        public bool hasHit;
        public Rigidbody rigidbody;
    }

    public static class Physics
    {
        const float Gravity = 9.81f;
        const float Friction = 1f;

        /// <summary>The first body on the segment from..to, skipping one that holds from (the caster).</summary>
        public static RaycastHit Raycast(Vector3 from, Vector3 to)
        {
            RaycastHit hit = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (Rigidbody body in Bodies())
            {
                Vector3 min = body.Min;
                Vector3 max = body.Max;
                if (Inside(from, min, max))
                {
                    continue;
                }
                float enter = 0f;
                float exit = 1f;
                if (Slab(from.x, to.x, min.x, max.x, ref enter, ref exit) && Slab(from.y, to.y, min.y, max.y, ref enter, ref exit)
                    && Slab(from.z, to.z, min.z, max.z, ref enter, ref exit) && enter < nearest)
                {
                    nearest = enter;
                    hit.hasHit = true;
                    hit.rigidbody = body;
                }
            }
            return hit;
        }

        static bool Inside(Vector3 p, Vector3 min, Vector3 max) =>
            p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;

        static bool Slab(float from, float to, float min, float max, ref float enter, ref float exit)
        {
            float d = to - from;
            if (Math.Abs(d) < 1e-6f)
            {
                return from >= min && from <= max;
            }
            float t1 = (min - from) / d;
            float t2 = (max - from) / d;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        static List<Rigidbody> Bodies()
        {
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (GameObject gameObject in Host.objects)
            {
                Rigidbody body = gameObject.GetComponent<Rigidbody>();
                if (body != null && gameObject.activeInHierarchy)
                {
                    bodies.Add(body);
                }
            }
            return bodies;
        }

        internal static void Step(float dt)
        {
            List<Rigidbody> bodies = Bodies();
            List<Rigidbody> moving = bodies.FindAll(b => !b.isStatic);
            foreach (Rigidbody body in moving)
            {
                Vector3 v = body.velocity;
                v.y -= Gravity * dt;
                body.transform.position = body.transform.position + v * dt;
                body.velocity = v;
            }
            for (int i = 0; i < moving.Count; i++)
            {
                for (int j = i + 1; j < moving.Count; j++)
                {
                    Bump(moving[i], moving[j]);
                }
            }
            foreach (Rigidbody body in moving)
            {
                foreach (Rigidbody other in bodies)
                {
                    if (other.isStatic)
                    {
                        Rest(body, other, dt);
                    }
                }
            }
        }

        static Vector3 Overlap(Rigidbody a, Rigidbody b)
        {
            Vector3 d = a.transform.position - b.transform.position;
            Vector3 reach = (a.size + b.size) * 0.5f;
            return new Vector3(reach.x - Math.Abs(d.x), reach.y - Math.Abs(d.y), reach.z - Math.Abs(d.z));
        }

        /// <summary>A moving body on or in a static one: lifted on top when its centre is over the top, else pushed out the short way.</summary>
        static void Rest(Rigidbody body, Rigidbody ground, float dt)
        {
            Vector3 o = Overlap(body, ground);
            if (o.x <= 0 || o.y <= 0 || o.z <= 0)
            {
                return;
            }
            Vector3 p = body.transform.position;
            Vector3 v = body.velocity;
            if (p.y >= ground.Max.y - 0.05f || (o.y <= o.x && o.y <= o.z && p.y > ground.transform.position.y))
            {
                p.y = ground.Max.y + body.size.y * 0.5f;
                v.y = Math.Max(v.y, 0f);
                float keep = Math.Max(0f, 1f - Friction * dt);
                v.x *= keep;
                v.z *= keep;
            }
            else if (o.x <= o.y && o.x <= o.z)
            {
                p.x += p.x < ground.transform.position.x ? -o.x : o.x;
                v.x = 0;
            }
            else if (o.z <= o.y)
            {
                p.z += p.z < ground.transform.position.z ? -o.z : o.z;
                v.z = 0;
            }
            else
            {
                p.y -= o.y;
                v.y = Math.Min(v.y, 0f);
            }
            body.transform.position = p;
            body.velocity = v;
        }

        /// <summary>Two moving bodies meeting: pushed apart along the short way, trading their speeds on that axis.</summary>
        static void Bump(Rigidbody a, Rigidbody b)
        {
            Vector3 o = Overlap(a, b);
            if (o.x <= 0 || o.y <= 0 || o.z <= 0)
            {
                return;
            }
            Vector3 pa = a.transform.position;
            Vector3 pb = b.transform.position;
            Vector3 va = a.velocity;
            Vector3 vb = b.velocity;
            if (o.x <= o.y && o.x <= o.z)
            {
                float s = pa.x < pb.x ? -o.x * 0.5f : o.x * 0.5f;
                pa.x += s;
                pb.x -= s;
                (va.x, vb.x) = (vb.x, va.x);
            }
            else if (o.z <= o.y)
            {
                float s = pa.z < pb.z ? -o.z * 0.5f : o.z * 0.5f;
                pa.z += s;
                pb.z -= s;
                (va.z, vb.z) = (vb.z, va.z);
            }
            else
            {
                float s = pa.y < pb.y ? -o.y * 0.5f : o.y * 0.5f;
                pa.y += s;
                pb.y -= s;
                (va.y, vb.y) = (vb.y, va.y);
            }
            a.transform.position = pa;
            b.transform.position = pb;
            a.velocity = va;
            b.velocity = vb;
        }
    }
}
