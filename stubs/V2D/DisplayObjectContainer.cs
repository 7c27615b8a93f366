// Stand-in for V2D's DDW.Display.DisplayObjectContainer (and Sprite), written from its callers: children
// by name, and a timeline: frames, a playhead that plays at the frame rate or stops, each child on a range
// of its parent's frames and updated and drawn only there, PlayheadWrap raised when a playing timeline wraps.
// Only animation clips ("anim" in the view) advance by themselves; other clips hold their frame (a stop()
// on every frame, as in the Flash art).
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DDW.V2D;

namespace V2DRuntime.Display
{
    public delegate void AnimationEvent(DDW.Display.DisplayObjectContainer sender);
}

namespace DDW.Display
{
    public class DisplayObjectContainer : DisplayObject
    {
        public const float FrameRate = 24f;

        protected List<DisplayObject> children = new List<DisplayObject>();
        private uint _Frame;
        private uint _FrameCount = 1;
        private bool _Playing;
        private float _FrameTime;
        private bool _DestroyPending;

        public event V2DRuntime.Display.AnimationEvent PlayheadWrap;

        public DisplayObjectContainer()
        {
        }

        public DisplayObjectContainer(Texture2D texture, V2DInstance inst)
            : base(texture, inst)
        {
            BuildChildren(texture);
        }

        /// <summary>Creates the children of the instance, each through the screen's CreateDefaultObject</summary>
        protected void BuildChildren(Texture2D texture)
        {
            int frames = instance.FrameCount;
            foreach (V2DInstance child in instance.Children)
            {
                if (child.EndFrame != int.MaxValue && child.EndFrame + 1 > frames)
                    frames = child.EndFrame + 1;
                DisplayObject obj = Screen.CreateObject(texture, child);
                obj.SetParent(this);
                children.Add(obj);
                if (obj.DestroyRequested)
                    _DestroyPending = true;
            }
            _FrameCount = (uint)frames;
            _Playing = instance.Animated;
        }

        public uint CurChildFrame { get { return _Frame; } }

        public IEnumerator<DisplayObject> GetEnumerator()
        {
            return children.GetEnumerator();
        }

        /// <summary>Whether a child stands on the current frame of this timeline</summary>
        public bool IsOnFrame(DisplayObject obj)
        {
            return obj.FrameStart <= _Frame && _Frame <= obj.FrameEnd;
        }

        public void Stop() { _Playing = false; }

        public void PlayAll()
        {
            _Playing = true;
            foreach (DisplayObject obj in children)
            {
                var c = obj as DisplayObjectContainer;
                if (c != null) c.PlayAll();
            }
        }

        public void StopAll()
        {
            _Playing = false;
            foreach (DisplayObject obj in children)
            {
                var c = obj as DisplayObjectContainer;
                if (c != null) c.StopAll();
            }
        }

        public void GotoAndPlay(uint frame)
        {
            SetFrame(frame);
            _Playing = true;
        }

        public void GotoAndStop(uint frame)
        {
            SetFrame(frame);
            _Playing = false;
        }

        private void SetFrame(uint frame)
        {
            if (frame >= _FrameCount) frame = _FrameCount - 1;
            if (frame == _Frame) return;
            uint old = _Frame;
            _Frame = frame;
            _FrameTime = 0;
            foreach (DisplayObject obj in children)
            {
                bool was = obj.FrameStart <= old && old <= obj.FrameEnd;
                var c = obj as DisplayObjectContainer;
                if (!was && IsOnFrame(obj) && c != null && c.instance.Animated)
                    c.GotoAndPlay(0);
            }
        }

        public DisplayObject GetChildByName(string name)
        {
            foreach (DisplayObject obj in children)
            {
                if (obj.InstanceName == name) return obj;
            }
            return null;
        }

        /// <summary>Puts a child on stage (on every frame of this timeline) and initializes it</summary>
        public void AddChild(DisplayObject o)
        {
            if (o.Parent != null) o.Parent.children.Remove(o);
            o.DestroyRequested = false;
            o.FrameStart = 0;
            o.FrameEnd = uint.MaxValue;
            o.SetParent(this);
            children.Add(o);
            o.Initialize();
        }

        internal void RequestDestroy()
        {
            _DestroyPending = true;
        }

        public virtual void DestroyElement(DisplayObject obj)
        {
            children.Remove(obj);
            obj.SetParent(null);
        }

        public virtual void Activate() { isActive = true; }
        public void Deactivate() { isActive = false; }

        public V2DInstance CreateInstanceDefinition(string definitionName, string instName)
        {
            V2DInstance def = SymbolImport.FindDefinition(definitionName);
            return def == null ? null : def.Copy(instName);
        }

        public override void Initialize()
        {
            foreach (DisplayObject obj in children.ToArray())
                obj.Initialize();
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            foreach (DisplayObject obj in children.ToArray())
            {
                if (obj.Parent == this && obj.Visible && obj.isActive && IsOnFrame(obj))
                    obj.Update(gameTime);
            }
            if (_Playing && instance.Animated && _FrameCount > 1)
            {
                _FrameTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                while (_FrameTime >= 1f / FrameRate)
                {
                    _FrameTime -= 1f / FrameRate;
                    if (_Frame + 1 >= _FrameCount)
                    {
                        SetFrame(0);
                        if (PlayheadWrap != null) PlayheadWrap(this);
                        if (!_Playing) break;
                    }
                    else
                        SetFrame(_Frame + 1);
                }
            }
            if (_DestroyPending)
            {
                _DestroyPending = false;
                foreach (DisplayObject obj in children.ToArray())
                {
                    if (obj.DestroyRequested)
                    {
                        obj.DestroyRequested = false;
                        DestroyElement(obj);
                    }
                }
            }
        }

        public override void Draw(SpriteBatch batch)
        {
            base.Draw(batch);
            // by depth group, then in the order they were placed (OrderBy is stable)
            foreach (DisplayObject obj in children.OrderBy(c => c.DepthGroup).ToList())
            {
                if (obj.Visible && IsOnFrame(obj))
                    obj.Draw(batch);
            }
        }
    }

    public class Sprite : DisplayObjectContainer
    {
        public Sprite()
        {
        }

        public Sprite(Texture2D texture, V2DInstance inst)
            : base(texture, inst)
        {
        }
    }
}
