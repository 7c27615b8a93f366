// Stand-in for Box2D.XNA (the physics engine V2D runs on), written from its callers: bodies move by their
// velocities, circle and box fixtures overlap-test each step, and each new touch is reported once.
// Bodies of one negative groupIndex never touch; static bodies touch only moving ones.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic
    }

    public class BodyDef
    {
        public Vector2 position;
        public float angle;
        public bool fixedRotation;
        public float angularDamping;
        public float linearDamping;
        public bool bullet;
        public BodyType type = BodyType.Static;
    }

    public struct MassData
    {
        public float mass;
        public Vector2 center;
    }

    public class Fixture
    {
        internal Body _Body;
        internal bool _IsCircle;
        internal Vector2 _Center;
        internal float _Radius;
        internal Vector2 _HalfSize;

        public bool IsSensor { get; set; }
        public short GroupIndex { get; set; }

        public Body GetBody()
        {
            return _Body;
        }

        internal Vector2 WorldCenter
        {
            get { return _Body.Position + _Center; }
        }

        internal bool Overlaps(Fixture other)
        {
            if (!_IsCircle && other._IsCircle)
                return other.Overlaps(this);
            Vector2 d = other.WorldCenter - WorldCenter;
            if (_IsCircle && other._IsCircle)
                return d.Length() < _Radius + other._Radius;
            if (_IsCircle)
            {
                Vector2 nearest = Vector2.Clamp(WorldCenter, other.WorldCenter - other._HalfSize, other.WorldCenter + other._HalfSize);
                return Vector2.Distance(nearest, WorldCenter) < _Radius;
            }
            // Boxes are tested as axis-aligned and the body's Angle is ignored, whereas Box2D
            // turns a box fixture with its body.
            return Math.Abs(d.X) < _HalfSize.X + other._HalfSize.X && Math.Abs(d.Y) < _HalfSize.Y + other._HalfSize.Y;
        }
    }

    public class Body
    {
        private Vector2 _LinearVelocity;
        private float _AngularVelocity;
        private object _UserData;
        private MassData _MassData = new MassData { mass = 1f };
        internal List<Fixture> _Fixtures = new List<Fixture>();
        internal bool _Active = true;
        internal World _World;

        public Vector2 Position { get; set; }
        public float Angle { get; set; }
        public BodyType Type { get; internal set; }
        public bool IsBullet { get; private set; }

        internal Body(BodyDef def, World world)
        {
            Position = def.position;
            Angle = def.angle;
            Type = def.type;
            IsBullet = def.bullet;
            _World = world;
        }

        public Fixture CreateCircle(Vector2 center, float radius)
        {
            var f = new Fixture { _Body = this, _IsCircle = true, _Center = center, _Radius = radius };
            _Fixtures.Add(f);
            return f;
        }

        public Fixture CreateBox(Vector2 center, Vector2 halfSize)
        {
            var f = new Fixture { _Body = this, _Center = center, _HalfSize = halfSize };
            _Fixtures.Add(f);
            return f;
        }

        public IEnumerable<Fixture> GetFixtures()
        {
            return _Fixtures;
        }

        public void SetActive(bool flag) { _Active = flag; }
        public void SetUserData(object data) { _UserData = data; }
        public object GetUserData() { return _UserData; }
        public void GetMassData(out MassData massData) { massData = _MassData; }
        public void SetMassData(ref MassData massData) { _MassData = massData; }
        public void SetBullet(bool flag) { IsBullet = flag; }
        public Vector2 GetLinearVelocity() { return _LinearVelocity; }
        public void SetLinearVelocity(Vector2 v) { _LinearVelocity = v; }
        public void SetAngularVelocity(float omega) { _AngularVelocity = omega; }

        /// <summary>
        /// The damping and fixedRotation values of the BodyDef are never applied here, unlike
        /// Box2D. No contact pushes bodies apart either, so overlapping bodies pass through each
        /// other and only velocity and gravity move them.
        /// </summary>
        internal void Integrate(float dt, Vector2 gravity)
        {
            if (Type == BodyType.Static) { return; }
            if (Type == BodyType.Dynamic)
                _LinearVelocity += gravity * dt;
            Position += _LinearVelocity * dt;
            Angle += _AngularVelocity * dt;
        }
    }

    public class Contact
    {
        private readonly Fixture _A, _B;

        internal Contact(Fixture a, Fixture b)
        {
            _A = a;
            _B = b;
        }

        public Fixture GetFixtureA() { return _A; }
        public Fixture GetFixtureB() { return _B; }
    }

    public class World
    {
        private List<Body> _Bodies = new List<Body>();
        private HashSet<Tuple<Fixture, Fixture>> _Touching = new HashSet<Tuple<Fixture, Fixture>>();

        public Vector2 Gravity { get; set; }

        /// <summary>Called once for each pair of fixtures that starts touching</summary>
        public Action<Contact> BeginContact;

        public World(Vector2 gravity)
        {
            Gravity = gravity;
        }

        public Body CreateBody(BodyDef def)
        {
            var body = new Body(def, this);
            _Bodies.Add(body);
            return body;
        }

        public void DestroyBody(Body body)
        {
            _Bodies.Remove(body);
            body._World = null;
            _Touching.RemoveWhere(t => t.Item1._Body == body || t.Item2._Body == body);
        }

        /// <summary>
        /// velocityIterations and positionIterations are ignored in this stub, since it has no
        /// contact solver for Box2D to run them in.
        /// </summary>
        public void Step(float dt, int velocityIterations, int positionIterations)
        {
            foreach (Body b in _Bodies)
            {
                if (b._Active)
                    b.Integrate(dt, Gravity);
            }

            var touching = new HashSet<Tuple<Fixture, Fixture>>();
            var begun = new List<Contact>();
            for (int i = 0; i < _Bodies.Count; i++)
            {
                Body a = _Bodies[i];
                if (!a._Active) continue;
                for (int j = i + 1; j < _Bodies.Count; j++)
                {
                    Body b = _Bodies[j];
                    if (!b._Active || (a.Type != BodyType.Dynamic && b.Type != BodyType.Dynamic)) continue;
                    foreach (Fixture fa in a._Fixtures)
                        foreach (Fixture fb in b._Fixtures)
                        {
                            if (fa.GroupIndex < 0 && fa.GroupIndex == fb.GroupIndex) continue;
                            if (!fa.Overlaps(fb)) continue;
                            var pair = Tuple.Create(fa, fb);
                            touching.Add(pair);
                            if (!_Touching.Contains(pair))
                                begun.Add(new Contact(fa, fb));
                        }
                }
            }
            _Touching = touching;
            if (BeginContact != null)
            {
                foreach (Contact c in begun)
                    BeginContact(c);
            }
        }
    }
}
