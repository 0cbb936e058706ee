/*
 * Extension methods on EQUIP_GRADE that give a Korean display name and the grade that follows in
 * the upgrade chain.
 */
namespace FenbeTia
{
	public static class EquipGradeExtenstions
	{
		public static string GetName( this EQUIP_GRADE source )
		{
			// Any grade not listed here, such as NONE, gives an empty string.
			switch( source )
			{
				case EQUIP_GRADE.COMMON:	return "일반";
				case EQUIP_GRADE.UNCOMMON:	return "고급";
				case EQUIP_GRADE.RARE:		return "희귀";
				case EQUIP_GRADE.EPIC:		return "영웅";
				case EQUIP_GRADE.LEGEND:	return "전설";
				case EQUIP_GRADE.MYSTIC:	return "신화";
			}

			return string.Empty;
		}

		//-----------------------------------------------
		// 최대 레벨의 다음 장비등급을 가져온다.
		//-----------------------------------------------
		public static EQUIP_GRADE GetNextGrade( this EQUIP_GRADE source )
		{
			// Steps COMMON to UNCOMMON to RARE to EPIC to LEGEND; LEGEND maps to itself, so
			// repeated calls stop there, while MYSTIC and any unlisted value fall through to NONE.
			switch( source )
			{
				case EQUIP_GRADE.COMMON:	return EQUIP_GRADE.UNCOMMON;
				case EQUIP_GRADE.UNCOMMON:	return EQUIP_GRADE.RARE;
				case EQUIP_GRADE.RARE:		return EQUIP_GRADE.EPIC;
				case EQUIP_GRADE.EPIC:		return EQUIP_GRADE.LEGEND;
				case EQUIP_GRADE.LEGEND:	return EQUIP_GRADE.LEGEND;
				case EQUIP_GRADE.MYSTIC:		// 신화는 없음.
				break;
			}

			return EQUIP_GRADE.NONE;
		}
	}
}
