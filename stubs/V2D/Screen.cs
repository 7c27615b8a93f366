// Stand-in for V2D's screens and stage (DDW.Display.Screen, Stage, DDW.V2D.V2DScreen, V2DSprite), written
// from their callers. A screen loads its view when the stage first updates it ("in the background"),
// creating every instance at every depth through the screen's CreateDefaultObject, then initializes.
// A V2DScreen owns the physics world and steps it at hz; V2DSprites with a shape get a body that follows
// the sprite's position and moves it by its velocity.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;
using DDW.V2D;

namespace DDW.Display
{
    public class Screen : Sprite
    {
        static Screen _Loading;
        private SymbolImport _Symbol;

        public bool BackGroundLoadComplite { get; private set; }

        public bool _LoaderRequestPending
        {
            get { return !BackGroundLoadComplite; }
        }

        public Screen(SymbolImport symbolImport)
        {
            _Symbol = symbolImport;
        }

        /// <summary>Builds the screen from its view and initializes it</summary>
        public void Load()
        {
            if (BackGroundLoadComplite) return;
            Screen previous = _Loading;
            _Loading = this;
            try
            {
                _Symbol.Load();
                instance = _Symbol.Root;
                BuildChildren(Texture);
                BackGroundLoadComplite = true;
                Initialize();
            }
            finally
            {
                _Loading = previous;
            }
        }

        internal static DisplayObject CreateObject(Texture2D texture, V2DInstance inst)
        {
            Screen screen = Current;
            if (screen == null)
                return new Sprite(texture, inst);
            return screen.CreateDefaultObject(texture, inst);
        }

        internal static Screen Current
        {
            get { return _Loading ?? (V2DGame.stage == null ? null : V2DGame.stage.GetCurrentScreen()); }
        }

        public virtual Sprite CreateDefaultObject(Texture2D texture, V2DInstance inst)
        {
            return new Sprite(texture, inst);
        }

        public virtual void SetBounds(float x, float y, float w, float h)
        {
        }
    }

    public class Stage : DisplayObjectContainer
    {
        private List<Screen> _Screens = new List<Screen>();
        private Screen _Current;

        public Screen GetCurrentScreen()
        {
            return _Current;
        }

        public void AddScreen(Screen scr)
        {
            _Screens.Add(scr);
        }

        public void RemoveScreen(Screen scr)
        {
            if (scr == null) return;
            _Screens.Remove(scr);
            if (_Current == scr)
            {
                DestroyElement(scr);
                _Current = null;
            }
        }

        public void SetScreen(int index)
        {
            if (_Current != null) DestroyElement(_Current);
            _Current = _Screens[index];
            children.Add(_Current);
            _Current.SetParent(this);
        }

        public override void Update(GameTime gameTime)
        {
            Screen screen = _Current;
            if (screen == null) return;
            if (!screen.BackGroundLoadComplite)
                screen.Load();
            if (isActive)
                screen.Update(gameTime);
        }

        public override void Draw(SpriteBatch batch)
        {
            if (isActive && _Current != null && _Current.BackGroundLoadComplite)
                _Current.Draw(batch);
        }
    }
}

namespace DDW.V2D
{
    public class V2DScreen : DDW.Display.Screen
    {
        /// <summary>Pixels per physics unit</summary>
        public static float WorldScale = 30f;

        public World world = new World(Vector2.Zero);
        public int velocityIterations = 8;
        public int positionIterations = 3;
        public float hz = 60f;
        private List<V2DSprite> _Bodies = new List<V2DSprite>();

        public V2DScreen(SymbolImport symbolImport)
            : base(symbolImport)
        {
            world.BeginContact = BeginContact;
        }

        public Body CreateBody(BodyDef bodyDef)
        {
            return world.CreateBody(bodyDef);
        }

        internal void AddBody(V2DSprite sprite)
        {
            if (!_Bodies.Contains(sprite))
                _Bodies.Add(sprite);
        }

        public virtual void BeginContact(Contact contact)
        {
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (hz <= 0) return;
            for (int i = 0; i < _Bodies.Count; i++)
            {
                V2DSprite sprite = _Bodies[i];
                if (!sprite.IsOnStage || sprite.body == null)
                {
                    if (sprite.body != null) world.DestroyBody(sprite.body);
                    sprite.body = null;
                    _Bodies.RemoveAt(i--);
                    continue;
                }
                sprite.SyncBody();
            }
            world.Step(1f / hz, velocityIterations, positionIterations);
            foreach (V2DSprite sprite in _Bodies.ToArray())
                sprite.ApplyPhysic();
        }
    }

    public class V2DSprite : DDW.Display.Sprite
    {
        public Body body;
        protected short groupIndex;
        protected bool fixedRotation = true;
        protected float angularDamping;
        protected float linearDamping;
        protected bool isStatic;
        /// <summary>Physics attributes of the view; the plain views carry none</summary>
        public V2DRuntime.Attributes.V2DSpriteAttribute attributeProperties;
        private bool _IsSensor;
        private Vector2 _SyncedPosition, _SyncedBody;

        public V2DSprite(Texture2D texture, V2DInstance instance)
            : base(texture, instance)
        {
        }

        public bool IsSensor
        {
            get { return _IsSensor; }
            set
            {
                _IsSensor = value;
                if (body == null) return;
                foreach (Fixture f in body.GetFixtures())
                    f.IsSensor = value;
            }
        }

        public override void Initialize()
        {
            if (body == null && instance.Shape != null)
            {
                var screen = FindScreen();
                var def = new BodyDef { position = WorldPosition / V2DScreen.WorldScale, angle = WorldRotation, fixedRotation = fixedRotation,
                    angularDamping = angularDamping, linearDamping = linearDamping, type = isStatic ? BodyType.Static : BodyType.Dynamic };
                body = screen.CreateBody(def);
                body.SetUserData(this);
                Vector2 size = instance.Size * Scale;
                Vector2 center = (instance.Size / 2 - instance.Origin) * Scale / V2DScreen.WorldScale;
                Register(instance.Shape == "circle"
                    ? body.CreateCircle(center, System.Math.Max(size.X, size.Y) / 2 / V2DScreen.WorldScale)
                    : body.CreateBox(center, size / 2 / V2DScreen.WorldScale));
            }
            base.Initialize();
        }

        private V2DScreen FindScreen()
        {
            for (DDW.Display.DisplayObject o = this; o != null; o = o.Parent)
            {
                if (o is V2DScreen) return (V2DScreen)o;
            }
            return (V2DScreen)DDW.Display.Screen.Current;
        }

        /// <summary>Adds a fixture of the shape (in pixels, at the sprite's scale) to the body</summary>
        protected void AddPoly(Body body2Body, V2DShape polygon)
        {
            Vector2 center = new Vector2(polygon.CenterX, polygon.CenterY) * Scale / V2DScreen.WorldScale;
            Register(polygon.IsCircle
                ? body2Body.CreateCircle(center, polygon.Radius * Scale.X / V2DScreen.WorldScale)
                : body2Body.CreateBox(center, Vector2.Zero));
        }

        private void Register(Fixture f)
        {
            f.IsSensor = _IsSensor;
            f.GroupIndex = groupIndex;
            _SyncedPosition = Position;
            _SyncedBody = f.GetBody().Position * V2DScreen.WorldScale;
            FindScreen().AddBody(this);
        }

        /// <summary>Before a step: takes over moves made to the sprite and to the body since the last step</summary>
        internal void SyncBody()
        {
            Vector2 moved = (Position - _SyncedPosition) + (body.Position * V2DScreen.WorldScale - _SyncedBody);
            Position = _SyncedPosition + moved;
            body.Position = Position / V2DScreen.WorldScale;
        }

        /// <summary>After a step: the sprite follows its body</summary>
        public virtual void ApplyPhysic()
        {
            if (body == null) return;
            Position = body.Position * V2DScreen.WorldScale;
            _SyncedPosition = Position;
            _SyncedBody = Position;
        }
    }
}

namespace V2DRuntime.Attributes
{
    public class V2DSpriteAttribute
    {
        public float mass;
        public float centerOfMassX;
        public float centerOfMassY;

        public void ApplyAttribtues(Box2D.XNA.BodyDef def)
        {
        }
    }
}
