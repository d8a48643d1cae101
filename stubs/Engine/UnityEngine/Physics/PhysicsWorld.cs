// Part of the stand-in for the Unity engine's physics (outside code): the colliders and bodies of the world, the
// fixed step (bodies move, then the trigger and collision messages) and the pairs that touched at the last step.
//
// Which pairs send messages, as in Unity: 2D, at least one of the two colliders has a Rigidbody2D (on its object or
// a parent, not both the same body); a trigger pair sends OnTrigger*2D, a pair of solid colliders OnCollision*2D
// when at least one body is not kinematic. Two edge colliders never touch (Box2D has no edge-edge contact). 3D: the
// game has no 3D Rigidbody, so any box or sphere pair of which one is a trigger sends OnTrigger*, on different
// objects. Exit is sent when a pair stops touching, a collider is disabled or its object deactivated or destroyed;
// messages go to the scripts of the objects that are still active.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        enum PairKind
        {
            Trigger2D,
            Collision2D,
            Trigger3D
        }

        readonly struct Pair : IEquatable<Pair>
        {
            public readonly Component A;
            public readonly Component B;

            public Pair(Component a, Component b)
            {
                bool swap = a.GetInstanceID() > b.GetInstanceID();
                A = swap ? b : a;
                B = swap ? a : b;
            }

            public bool Equals(Pair other)
            {
                return ReferenceEquals(A, other.A) && ReferenceEquals(B, other.B);
            }

            public override bool Equals(object obj)
            {
                return obj is Pair p && Equals(p);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(A) * 31 + RuntimeHelpers.GetHashCode(B);
            }
        }

        static readonly List<Collider2D> s_Colliders2D = new List<Collider2D>();
        static readonly List<Collider> s_Colliders3D = new List<Collider>();
        static readonly List<Rigidbody2D> s_Bodies2D = new List<Rigidbody2D>();
        static Dictionary<Pair, PairKind> s_Pairs = new Dictionary<Pair, PairKind>();

        public static void Register(Collider2D c)
        {
            s_Colliders2D.Add(c);
        }

        public static void Register(Collider c)
        {
            s_Colliders3D.Add(c);
        }

        public static void Register(Rigidbody2D body)
        {
            s_Bodies2D.Add(body);
        }

        // The colliders of the queries: enabled, on an active object, on the layers of the mask.
        public static List<Collider2D> Colliders2D(int layerMask)
        {
            var result = new List<Collider2D>();
            foreach (Collider2D c in s_Colliders2D)
            {
                if (!c.m_Destroyed && (layerMask & (1 << c.m_GameObject.layer)) != 0 && c.IsLive)
                {
                    result.Add(c);
                }
            }
            return result;
        }

        public static List<Collider> Colliders3D(int layerMask)
        {
            var result = new List<Collider>();
            foreach (Collider c in s_Colliders3D)
            {
                if (!c.m_Destroyed && (layerMask & (1 << c.m_GameObject.layer)) != 0 && c.IsLive)
                {
                    result.Add(c);
                }
            }
            return result;
        }

        public static void Reset()
        {
            s_Colliders2D.Clear();
            s_Colliders3D.Clear();
            s_Bodies2D.Clear();
            s_Pairs.Clear();
        }

        public static void FixedStep()
        {
            s_Colliders2D.RemoveAll(c => c.m_Destroyed);
            s_Colliders3D.RemoveAll(c => c.m_Destroyed);
            s_Bodies2D.RemoveAll(b => b.m_Destroyed);
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody2D body in s_Bodies2D.ToArray())
            {
                if (!body.m_Destroyed && body.m_GameObject.activeInHierarchy)
                {
                    body.Integrate(dt);
                }
            }
            var pairs = new Dictionary<Pair, PairKind>();
            var order = new List<Pair>();
            FindPairs2D(pairs, order);
            FindPairs3D(pairs, order);
            Dictionary<Pair, PairKind> previous = s_Pairs;
            s_Pairs = pairs;
            foreach (var old in previous)
            {
                if (!pairs.TryGetValue(old.Key, out PairKind kind) || kind != old.Value)
                {
                    Send(old.Key, old.Value, "Exit");
                }
            }
            foreach (Pair pair in order)
            {
                PairKind kind = pairs[pair];
                Send(pair, kind, previous.TryGetValue(pair, out PairKind before) && before == kind ? "Stay" : "Enter");
            }
        }

        static void FindPairs2D(Dictionary<Pair, PairKind> pairs, List<Pair> order)
        {
            var colliders = new List<Collider2D>();
            var shapes = new List<Shape2D>();
            var bodies = new List<Rigidbody2D>();
            foreach (Collider2D c in s_Colliders2D)
            {
                if (c.IsLive)
                {
                    colliders.Add(c);
                    shapes.Add(c.WorldShape());
                    bodies.Add(c.AttachedBody);
                }
            }
            for (int i = 0; i < colliders.Count; i++)
            {
                Rigidbody2D bodyA = bodies[i];
                if (bodyA == null)
                {
                    continue;
                }
                for (int j = 0; j < colliders.Count; j++)
                {
                    Rigidbody2D bodyB = bodies[j];
                    // Each pair once: a pair of two bodies is taken from its first collider.
                    if (j == i || bodyB != null && (j < i || ReferenceEquals(bodyA, bodyB)))
                    {
                        continue;
                    }
                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    if (!trigger && bodyA.isKinematic && (bodyB == null || bodyB.isKinematic))
                    {
                        continue;
                    }
                    if (Shape2D.Overlap(shapes[i], shapes[j]))
                    {
                        var pair = new Pair(colliders[i], colliders[j]);
                        pairs[pair] = trigger ? PairKind.Trigger2D : PairKind.Collision2D;
                        order.Add(pair);
                    }
                }
            }
        }

        static void FindPairs3D(Dictionary<Pair, PairKind> pairs, List<Pair> order)
        {
            var colliders = new List<Collider>();
            var shapes = new List<Shape3D>();
            foreach (Collider c in s_Colliders3D)
            {
                if (c.IsLive)
                {
                    colliders.Add(c);
                    shapes.Add(c.WorldShape());
                }
            }
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if ((colliders[i].isTrigger || colliders[j].isTrigger)
                        && !ReferenceEquals(colliders[i].m_GameObject, colliders[j].m_GameObject)
                        && Shape3D.Overlap(shapes[i], shapes[j]))
                    {
                        var pair = new Pair(colliders[i], colliders[j]);
                        pairs[pair] = PairKind.Trigger3D;
                        order.Add(pair);
                    }
                }
            }
        }

        static void Send(Pair pair, PairKind kind, string phase)
        {
            switch (kind)
            {
                case PairKind.Trigger2D:
                case PairKind.Trigger3D:
                {
                    string message = "OnTrigger" + phase + (kind == PairKind.Trigger2D ? "2D" : "");
                    SendTo(pair.A, message, pair.B);
                    SendTo(pair.B, message, pair.A);
                    break;
                }
                case PairKind.Collision2D:
                    SendTo(pair.A, "OnCollision" + phase + "2D", new Collision2D { m_Collider = (Collider2D)pair.B });
                    SendTo(pair.B, "OnCollision" + phase + "2D", new Collision2D { m_Collider = (Collider2D)pair.A });
                    break;
            }
        }

        static void SendTo(Component receiver, string message, object argument)
        {
            GameObject go = receiver.m_GameObject;
            if (go != null && go.activeInHierarchy)
            {
                EngineHost.SendMessageTo(go, message, argument);
            }
        }
    }
}
