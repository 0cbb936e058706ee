/*
 * Extension lookups from a unit-object type to the component class added at spawn and to the deck
 * category. Unmapped types give null or DECK_TYPE.NONE.
 */
using System;
using ObvaTro;
namespace FenbeTia
{
	/// <summary>
	/// enum NUnitObject extension
	/// </summary>
	public static class NUnitObjectExtenstions
	{
		public static Type GetUnitObjectType(this UnitObjectType unitObjType)
		{
			switch (unitObjType)
			{
			case UnitObjectType.Castle: return typeof(NUnitCastle);
			case UnitObjectType.Archer: return typeof(NUnitArcher);
			case UnitObjectType.Hero: return typeof(NUnitHero);
			case UnitObjectType.Captain: return typeof(NUnitCaptain);
			case UnitObjectType.Enemy: return typeof(NUnitEnemy);
			case UnitObjectType.EnemyBoss: return typeof(NUnitEnemyBoss);
			case UnitObjectType.Tower: return typeof(NUnitTower);
			case UnitObjectType.Guard: return typeof(NUnitGuard);
			case UnitObjectType.EnemyArcher: return typeof(NUnitEnemyArcher);
			// EnemyCastle uses the plain enemy class.
			case UnitObjectType.EnemyCastle: return typeof(NUnitEnemy);
			}

			return null;
		}

		public static DECK_TYPE GetUnitDeckType(this UnitObjectType argUnitType)
		{
			switch (argUnitType)
			{
				case UnitObjectType.Hero: 
					return DECK_TYPE.HERO;
				case UnitObjectType.Captain: 
					return DECK_TYPE.CAPTAIN;
				case UnitObjectType.Tower: 
					return DECK_TYPE.TOWER;
			}
			// Only Hero, Captain and Tower units have a deck.
			return DECK_TYPE.NONE;
		}

		public static DECK_TYPE GetUnitDeckType(this NUnitObject argUnit)
		{
			// A null unit counts as having no deck instead of throwing.
			if(argUnit == null) return DECK_TYPE.NONE;
			return argUnit.UnitObjectType.GetUnitDeckType();
		}
	}	
}
