/*
 * Maps an EQUIP_TYPE to its Korean display name and falls back to the generic word for equipment
 * for any type not listed.
 */
namespace FenbeTia
{
	public static class EquipTypeExtenstions
	{
		public static string GetName( this EQUIP_TYPE source )
		{
			switch( source )
			{
				case EQUIP_TYPE.ACCESSARY:	return "악세사리";
				case EQUIP_TYPE.BOW:		return "활";
				case EQUIP_TYPE.GUN:		return "총";
				case EQUIP_TYPE.SWORD:		return "검";
				case EQUIP_TYPE.STAFF:		return "지팡이";
			}

			return "장비";
		}
	}
}
