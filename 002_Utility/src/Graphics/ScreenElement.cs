/*
 * Forms a tree of drawable elements, each keeping its children in a list created on first use and
 * exposed through IList. Every element holds a local location (position, scale, rotation, pivot,
 * color) and a cached world location built from it and the parent's world location. Changing any
 * local value marks the element and all its descendants stale, and the next world getter rebuilds
 * the cache up the parent chain. CallDraw walks the tree: it asks the GraphicsManager to load
 * missing content, draws the element, sorts the children by DrawOrder when flagged, then draws
 * them. Adding or inserting an element first detaches it from its previous parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Alretra.Rabbit.Animation;
using Alretra.Rabbit.Utility;

namespace Alretra.Rabbit.Graphics
{
    public class ScreenElement : IList<ScreenElement>
    {
        private bool _Freez;
        public bool Freez
        {
            get { return _Freez; }
            set 
            { 
                if (this._Freez == value) {
                    return;
                }
                this._Freez = value;
                if (_Childs == null) { return;}

                // Pushed down to every current child, and the recursion stops at any child already
                // holding the value. Children added later keep their own value.
                foreach (ScreenElement child in _Childs)
                {
                    child.Freez = value;
                }
            }
        }

        /// <summary>
        /// The Name of the effect file to load for render to texture
        /// </summary>
        public string EffectName { get; set; }

        /// <summary>
        /// the Blur stregth 0.0f - 1.0f
        /// </summary>
        public float BlurStrength { get; set; }

        private Effect _Effect;

        private bool _Enabled = true;
        public virtual bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }
        
        private float _DrawOrder;
        public float DrawOrder
        {
            get
            {
                return _DrawOrder;
            }
            set
            {
                _DrawOrder = value;
                // Only the parent reorders its children, so only the parent's flag is raised.
                if (_Parent != null) { _Parent.RequreSort = true; }
            }
        }

        /// <summary>
        /// The world location is a cache derived from the local one and the parent chain;
        /// _WorldIsValid says whether it is current.
        /// </summary>
        private Location2d _LocalLocation;
        private Location2d _WorldLocation;
        private bool _WorldIsValid = false;

        #region - Convenience props -
        public Microsoft.Xna.Framework.Color LocalColor
        {
            get
            {
                return _LocalLocation.Color;
            }
            set
            {
                if (_LocalLocation.Color == value) 
                {
                    return;
                }
                _LocalLocation.Color = value;
                // Color is part of the world location, so changing it invalidates this element and
                // its subtree just as a move does.
                WorldInvalid();
            }
        }


        public Color WorldColor
        {
            get
            {
                if (!this._WorldIsValid)
                {
                    UpdateWorldPos();
                }

                return _WorldLocation.Color;
            }
        }

        public byte LocalAlpha
        {
            get { return LocalColor.A; }
            set
            {
                if (value == LocalColor.A) { return; }
                // Rebuilds the color with the new alpha and the old red, green and blue. It goes
                // through LocalColor so that invalidation happens.
                LocalColor = new Color(
                    LocalColor.R,
                    LocalColor.G, 
                    LocalColor.B,
                    value);
            }
        }

        /// <summary>
        /// START RTT - Test flag
        /// </summary>
        public bool StartRTT { get; set; }

        public Vector2 LocalPosition
        {
            get 
            {
                return _LocalLocation.Position; 
            }
            set 
            {
                if (_LocalLocation.Position == value ) { return; }
                _LocalLocation.Position = value;
                WorldInvalid();
            }
        }

        public Vector2 WorldPosition
        {
            get
            {
                if (!this._WorldIsValid)
                {
                    UpdateWorldPos();
                }
                return this._WorldLocation.Position;
            }
        }

        /// <summary>
        /// Updates the world informations if the this structure is invalid
        /// </summary>
        /// <returns>World Location</returns>
        public Location2d WorldLocation
        {
            get
            {
                if (!this._WorldIsValid)
                {
                    UpdateWorldPos();
                }
                return this._WorldLocation;
            }
        }


        /// <summary>
        /// Recomputes from the top down. A stale parent is rebuilt first, which recurses up to the
        /// nearest valid ancestor or the root, and a root's world location is just its local one.
        /// </summary>
        private void UpdateWorldPos()
        {
            if (_Parent != null)
            {
                //Do I need an update first?
                if (!_Parent._WorldIsValid)
                {
                    _Parent.UpdateWorldPos();
                }

                //Update
                this._WorldLocation.UpdateAsWorldFromParent(
                    _Parent.WorldLocation,
                    this._LocalLocation
                    );
            }
            else
            {
                this._WorldLocation = this._LocalLocation;
            }

            this._WorldIsValid = true;
        }

        /// <summary>
        /// Invalidates the world informations for this and every child item
        /// </summary>
        private void WorldInvalid()
        {
            // Children always derive from this element, so each descendant is marked stale too.
            // Nothing is recomputed until a world getter is read.
            _WorldIsValid = false;
            if (_Childs == null) { return; }

            foreach (ScreenElement element in _Childs)
            {
                element.WorldInvalid();
            }
        }

        public Vector2 LocalScale
        {
            get { return this._LocalLocation.Scale; }
            set 
            {
                if (this._LocalLocation.Scale == value) { return; }
                this._LocalLocation.Scale = value;
                WorldInvalid();
            }
        }

        public Vector2 WorldScale
        {
            get 
            {
                if (!this._WorldIsValid)
                {
                    UpdateWorldPos();
                }
                return _WorldLocation.Scale;
            }
        }

        public float LocalRotation
        {
            get { return this._LocalLocation.Rotation; }
            set
            {
                if (this._LocalLocation.Rotation == value) { return; }
                this._LocalLocation.Rotation = value;
                WorldInvalid();
            }
        }

        public float WorldRotation
        {
            get 
            {
                if (!this._WorldIsValid)
                {
                    UpdateWorldPos();
                }
                return _WorldLocation.Rotation;
            }
        }

        public Vector2 LocalPivot
        {
            get { return this._LocalLocation.Pivot; }
            set
            {
                if (this._LocalLocation.Pivot == value) { return; }
                this._LocalLocation.Pivot = value;
                WorldInvalid();
            }
        }

        public Vector2 WorldPivot
        {
            get 
            { 
                if (!this._WorldIsValid)
                {
                    UpdateWorldPos();
                }
                return _WorldLocation.Pivot;
            }
        }

        public ElementAnimator Animation { get; set; }
        #endregion

        public ScreenElement()
        {
            // Scale starts at one in both locations, so an element that never sets a scale draws
            // at its natural size.
            _LocalLocation.Scale = Vector2.One;
            _WorldLocation.Scale = Vector2.One;
            // The default is opaque white, and setting it through LocalColor also marks the world
            // location stale.
            LocalColor = new Color(255, 255, 255, 255);

            this.EffectName = "Effects/PostTiles";
        }

        #region - Content -

        public bool ContentLoaded
        {
            get; set;
        }

        /// <summary>
        /// Marks this element loaded, then loads each child in turn; overriding classes load their
        /// own resources around the base call.
        /// </summary>
        public virtual void LoadContent(ContentManager cm, GraphicsDevice gd)
        {
            ContentLoaded = true;
            if (_Childs == null) { return; }

            foreach (ScreenElement element in this)
            {
                element.LoadContent(cm, gd);
            }
        }

        #endregion

        #region - Drawing -

        public bool RequreSort { get; set; }

        public void CallDraw(GraphicsManager gm)
        {
            // A disabled element skips itself and its whole subtree.
            if (!_Enabled) { return; }

            if (!ContentLoaded)
            {
                // Loading is only requested here and drawing goes ahead in the same call, so Draw
                // overrides must cope with content that is not there yet.
                gm.RequestLoad(this);
            }

            Draw(gm);

            if (_Childs == null) { return; }

            if (RequreSort)
            {
                // Sorts ascending by DrawOrder, so children with orders 2, 0.5 and 1 draw as 0.5,
                // 1, 2. List.Sort is unstable, so children with equal orders may swap. RequreSort
                // stays set, so the sort runs again on later draws.
                _Childs.Sort(delegate(ScreenElement left, ScreenElement rigth)
                    {
                        return left.DrawOrder.CompareTo(rigth.DrawOrder);
                    });
            }
            foreach (ScreenElement element in this)
            {
                element.CallDraw(gm);
            }

            // Called after the children, so when StartRTT is set the sprite batch ends only once
            // the whole subtree has drawn.
            if (StartRTT)
            {
                gm.EndSpriteBatch();
            }
        }

        /// <summary>
        /// Memberfunction for drawing
        /// </summary>
        /// <param name="gm">GraphicsManager to update states</param>
        public virtual void Draw(GraphicsManager gm)
        {
        }
        #endregion

        #region - IList -

        #region - Memberfunktion -

        public void Add(ScreenElement element)
        {
            if (_Childs == null) 
            {
                _Childs = new List<ScreenElement>();
            }

            // An element has at most one parent, so it is taken out of its old parent's list
            // first.
            if (element.Parent != null)
            {
                element.Parent.Remove(element);
            }

            _Childs.Add(element);
            element._Parent = this;
            RequreSort = true;

            // Invalidates the whole moved subtree, then rebuilds this element's world location
            // against the new parent at once.
            element.WorldInvalid();
            element.UpdateWorldPos();
        }

        public void Clear()
        {
            if (_Childs == null) {return;}

            foreach (ScreenElement element in _Childs)
            {
                element._Parent = null;
            }

            _Childs.Clear();
        }

        public bool Contains(ScreenElement item)
        {
            if (_Childs == null) { return false; }
            else { return _Childs.Contains(item); }
        }

        public void CopyTo(ScreenElement[] array, int arrayIndex)
        {
            if (_Childs == null) { return; }
            _Childs.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get 
            {
                if (_Childs == null) { return 0; }
                return _Childs.Count; 
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(ScreenElement element)
        {
            if (_Childs == null) { return false; }
            // The parent link is cleared only if it points here, so removing an element that
            // belongs elsewhere leaves its link intact. The return value says whether the element
            // was in this list.
            if (element._Parent == this)
            {
                element._Parent = null;
            }
            RequreSort = true;
            element.WorldInvalid();
            return _Childs.Remove(element);
        }

        public IEnumerator<ScreenElement> GetEnumerator()
        {

            // Without children, enumeration yields an empty sequence instead of creating the list.
            if (_Childs == null) { return new EmptyEnumerator<ScreenElement>(); }

            return _Childs.GetEnumerator();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            if (_Childs == null) { return new EmptyEnumerator<ScreenElement>(); ; }

            return _Childs.GetEnumerator();
        }

        IEnumerator<ScreenElement> IEnumerable<ScreenElement>.GetEnumerator()
        {
            if (_Childs == null) { return new EmptyEnumerator<ScreenElement>(); ; }

            return _Childs.GetEnumerator();
        }

        public int IndexOf(ScreenElement item)
        {
            // Before any child exists, IndexOf and the indexer getter throw
            // ArgumentOutOfRangeException.
            if (_Childs == null) { throw new ArgumentOutOfRangeException(); }
            return _Childs.IndexOf(item);
        }

        public void Insert(int index, ScreenElement element)
        {
            if (_Childs == null) {
                _Childs = new List<ScreenElement>();
            }
            if (element.Parent != null)
            {
                element.Parent.Remove(element);
            }
            element._Parent = this;
            // Unlike Add, this only invalidates the world location; it is rebuilt on the first
            // read.
            _Childs.Insert(index, element);
            RequreSort = true;
            element.WorldInvalid();
        }

        public void RemoveAt(int index)
        {
            if (_Childs == null) { return;}
            // The list indexer throws for an index out of range before anything is removed.
            if (_Childs[index] != null)
            {
                _Childs[index]._Parent = null;
            }
            _Childs.RemoveAt(index);
            RequreSort = true;
        }

        public ScreenElement this[int index]
        {
            get
            {
                if (_Childs == null) { throw new ArgumentOutOfRangeException(); }
                return _Childs[index];
            }
            set
            {
                if (_Childs == null) { _Childs = new List<ScreenElement>();}
                // The index must already exist in the list. The incoming element is moved from any
                // other parent, and an element it displaces is detached and marked stale.
                if (value._Parent != this)
                { 
                    if (value._Parent != null) { value._Parent.Remove(value); }
                    value._Parent = this; 
                }
                if (_Childs[index] != null && _Childs[index] != value)
                {
                    _Childs[index]._Parent = null;
                    _Childs[index].WorldInvalid();
                }
                RequreSort = true;
                _Childs[index] = value;
                value.WorldInvalid();
            }
        }

        #endregion

        #endregion

        #region - Parent -

        public ScreenElement Parent
        {
            get { return _Parent; }
        }

        /// <summary>
        /// Read-only to callers; only the list operations of a parent set or clear it.
        /// </summary>
        private ScreenElement _Parent;

        #endregion

        #region - Children -

        /// <summary>
        /// Stays null until the first child is added, inserted or assigned, which is why every list
        /// member checks for null.
        /// </summary>
        private List<ScreenElement> _Childs;

        #endregion

        #region - Debugging -

        public override string ToString()
        {
            return "ScreenElement";
        }

        #endregion




    }
}
