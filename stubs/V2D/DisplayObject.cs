// Stand-in for V2D's display list (DDW.Display.DisplayObject), written from its callers: position, rotation,
// scale, alpha and visibility relative to the parent; drawn as a flat rectangle of the instance's size in
// the view's colour (the Flash art is not rebuilt).
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DDW.V2D;

namespace DDW.Display
{
    public class V2DTransform
    {
        public Vector2 Position;
        public Vector2 Scale = Vector2.One;
        public float Rotation;
        public float Alpha = 1f;
    }

    public class DisplayObject
    {
        static Texture2D _Pixel;

        protected V2DInstance instance;
        protected DisplayObjectContainer parent;
        protected bool visible = true;
        protected bool isWoldValid;
        protected bool isCulledValid;
        private V2DTransform _LocalState = new V2DTransform();
        private bool _Destroy;

        public bool isActive = true;
        /// <summary>The frames of the parent's timeline this object stands on</summary>
        public uint FrameStart;
        public uint FrameEnd = uint.MaxValue;
        public bool isInitialized { get; private set; }
        public float Depth { get; set; }
        public int DepthGroup { get; set; }

        public DisplayObject()
        {
            instance = new V2DInstance();
        }

        public DisplayObject(Texture2D texture, V2DInstance inst)
        {
            instance = inst ?? new V2DInstance();
            _LocalState.Position = instance.Position;
            _LocalState.Scale = instance.Scale;
            _LocalState.Rotation = instance.Rotation;
            visible = instance.Visible;
            DepthGroup = instance.DepthGroup;
            FrameStart = (uint)instance.StartFrame;
            FrameEnd = instance.EndFrame == int.MaxValue ? uint.MaxValue : (uint)instance.EndFrame;
        }

        public V2DTransform LocalState { get { return _LocalState; } }
        public Vector2 Position { get { return _LocalState.Position; } set { _LocalState.Position = value; } }
        public float Rotation { get { return _LocalState.Rotation; } set { _LocalState.Rotation = value; } }
        public Vector2 Scale { get { return _LocalState.Scale; } set { _LocalState.Scale = value; } }
        public float Alpha { get { return _LocalState.Alpha; } set { _LocalState.Alpha = value; } }

        public virtual bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public string InstanceName { get { return instance.InstanceName; } }
        public string DefinitionName { get { return instance.DefinitionName; } }
        public Vector2 Origin { get { return instance.Origin; } }
        public float Width { get { return instance.Size.X * Scale.X; } }
        public float Height { get { return instance.Size.Y * Scale.Y; } }
        public DisplayObjectContainer Parent { get { return parent; } }

        /// <summary>The placeholder texture: one white pixel, drawn as a rectangle of the instance's size</summary>
        public Texture2D Texture
        {
            get { return _Pixel; }
        }

        public bool IsOnStage
        {
            get { return parent != null && (parent is Screen || parent.IsOnStage); }
        }

        public Vector2 WorldPosition
        {
            get
            {
                if (parent == null) return Position;
                Vector2 p = Vector2.Transform(Position * parent.WorldScale, Matrix.CreateRotationZ(parent.WorldRotation));
                return parent.WorldPosition + p;
            }
        }

        public float WorldRotation
        {
            get { return parent == null ? Rotation : parent.WorldRotation + Rotation; }
        }

        public Vector2 WorldScale
        {
            get { return parent == null ? Scale : parent.WorldScale * Scale; }
        }

        public float WorldAlpha
        {
            get { return parent == null ? Alpha : parent.WorldAlpha * Alpha; }
        }

        internal void SetParent(DisplayObjectContainer container)
        {
            parent = container;
        }

        internal bool DestroyRequested
        {
            get { return _Destroy; }
            set { _Destroy = value; }
        }

        public virtual void Initialize()
        {
            isInitialized = true;
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(SpriteBatch batch)
        {
            if (instance.Color.A == 0 || instance.Size == Vector2.Zero) return;
            if (_Pixel == null || _Pixel.IsDisposed)
            {
                _Pixel = new Texture2D(batch.GraphicsDevice, 1, 1);
                _Pixel.SetData(new[] { Color.White });
            }
            Vector2 size = instance.Size;
            batch.Draw(_Pixel, WorldPosition, null, instance.Color * MathHelper.Clamp(WorldAlpha, 0f, 1f), WorldRotation,
                new Vector2(Origin.X / size.X, Origin.Y / size.Y), WorldScale * size, SpriteEffects.None, 0f);
        }

        /// <summary>Removes this object from its parent once the parent's update is done</summary>
        public virtual void DestroyAfterUpdate()
        {
            _Destroy = true;
            if (parent != null)
                parent.RequestDestroy();
        }
    }
}
