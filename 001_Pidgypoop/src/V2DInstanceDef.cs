/*
 * Holds a texture, a V2DInstance and a target type, and builds objects of that type through
 * reflection. Setting Type caches the first public constructor that reflection returns. Create
 * invokes that constructor with the texture and instance, so it must take exactly those two
 * arguments in that order.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;
using DDW.V2D;
using DDW.Display;

namespace Alretra.Pidgypoop
{
    /// <summary>
    /// A Definition of a V2DInstance.
    /// </summary>
    public class V2DInstanceDef
    {
        public Texture2D Texture
        {
            get;
            set;
        }

        public V2DInstance Inst
        {
            get;
            set;
        }

        ConstructorInfo _Ctr;
        Type _Type;
        public Type Type
        {
            get 
            {
                return _Type;
            }
            set
            {
                _Type = value;
                _Ctr = _Type
                    .GetConstructors()[0];
            }
        }

        public V2DInstanceDef(Texture2D Texture, V2DInstance Inst, Type Type)
        {
            this.Texture = Texture;
            this.Inst = Inst;
            this.Type = Type;
        }

        public T Create<T>()
        {
            // Every created object receives the same Texture and Inst objects. The result is cast
            // to T, so T must be the built type or one of its bases.
            return (T)_Ctr.Invoke(new Object[] { Texture, Inst });
        }
    }
}
