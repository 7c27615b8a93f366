/*
 * Maps entity classes to a coarse entity category by their simple type name, and lists the pidgy
 * animation identifiers and the menu button callback shape.
 */
using System;
using System.Linq;

namespace Alretra.Pidgypoop.Entitys
{
	public enum EntityType : int
	{
		Bullet,
		Pidgy,
		Poop,
		Target,
		Enemy,
		Entity,
		Movable,
		Obstacle,
		PickUp,
		StaticEntity,
		Unknown
	}

	public class EntityIdent
	{

		

		/// <summary>
		/// Compares only t.Name, exactly and case-sensitively, so namespaces are ignored and a
		/// subclass with any other name falls to Unknown; "Missile" counts as Bullet and "HpPickUp"
		/// as PickUp.
		/// </summary>
		public static EntityType Lookup(Type t)
		{
			switch (t.Name)
			{
				case "Pidgy":
					return Entitys.EntityType.Pidgy;
				case "Bullet":
				case "Missile":
					return Entitys.EntityType.Bullet;
				case "Poop":
					return Entitys.EntityType.Poop;
				case "Target":
					return Entitys.EntityType.Target;
				case "Enemy":
					return Entitys.EntityType.Enemy;
				case "Entity":
					return Entitys.EntityType.Entity;
				case "Movable":
					return Entitys.EntityType.Movable;
				case "Obstacle":
					return Entitys.EntityType.Obstacle;
				case "PickUp":
				case "HpPickUp":
					return Entitys.EntityType.PickUp;
				case "StaticEntity":
					return Entitys.EntityType.StaticEntity;
				default:
					return EntityType.Unknown;
			}
		}

	}

	public enum PidgyAnim : uint
	{
		Undef = 0xff,
		Fly = 7,
		Poop = 1,
		Boost = 0,
		Death = 6,
		Hit = 5
	}
}

namespace Alretra.Pidgypoop.Gui
{
	public delegate void MenuButtonDelegate(MenuButton btn, Microsoft.Xna.Framework.PlayerIndex index); 
}
