using ObvaTro;
using UnityEngine.UI;


namespace FenbeTia
{
	/// <summary>
	/// The Korean literals below are also localization keys. GetLocalizedString looks up the
	/// literal itself, so editing the Korean text changes the key that is looked up.
	/// </summary>
	public static class TextExtensions
	{

		public const string CASTLE_TIP_HERO_SLOT_LEVEL_FORMAT	= "레벨 {0}에 영웅 슬롯 추가";
		public const string CASTLE_TIP_TOWER_SLOT_LEVEL_FORMAT	= "레벨 {0}에 타워 슬롯 추가";
		public const string CASTLE_TIP_CAPTAIN_SLOT_LEVEL_FORMAT = "레벨 {0}에 지휘관 슬롯 추가";
        
		private const string LEVEL_FORMAT = "레벨 {0}";
        private const string STAGE_FORMAT = "웨이브 {0}";
        private const string CASTLE_LEVEL_FORMAT = "성 레벨 {0}";

        public const string SHOP_PRODUCT_BUY_REMAIN_COUNT = "남은횟수 : {0}";					///< 상품 구매 가능 횟수.
		public const string SHOP_PRODUCT_BUY_DAILY_REMAIN_COUNT = "오늘 남은횟수 : {0}";		///< 상품 구매 가능 횟수.

        /// <summary>
        /// 성 패스 진행 남은 수치
        /// </summary>
        public const string CASTLEPASS_PROGRESS_REMAIN_FORMAT = "<color=#FF7B00>{0}</color> 남음";

		#region Extension

		/// <summary> UnitName 업그레이드 수치 정보 표시 </summary>
		public static void SetUnitNameText(this Text source, string argUnitName, int argCardLevel)
		{
			if (source == null) return;

			if (argCardLevel > 0)
			{
				// Levels of 0 or less show the bare name. Above 0 the level is concatenated into
				// the format, e.g. level 3 gives "{0} <color=#00C1FF>+3</color>", which leaves {0}
				// for the localized name.
				source.SetLocalizedTextFormat(argUnitName, "{0} <color=#00C1FF>+" + argCardLevel + "</color>");
			}
			else
			{
				source.SetLocalizedText(argUnitName);
			}
		}

		/// <summary> 레벨 텍스트 형식으로 반환 </summary>
		public static string	GetLevelText( this int argLevel )		{	return string.Format( StringLocalizer.GetLocalizedString( LEVEL_FORMAT ), argLevel );	}
		
		/// <summary> 웨이브 텍스트 형식으로 반환 </summary>
		public static string	GetStageText( this int argStage )		{	return string.Format( StringLocalizer.GetLocalizedString( STAGE_FORMAT ), argStage );	}
		
		/// <summary> 성 레벨 텍스트 형식으로 반환 </summary>
		public static string	GetCastleLevelText( this int argLevel )	{	return string.Format( StringLocalizer.GetLocalizedString( CASTLE_LEVEL_FORMAT ), argLevel );	}
		
		/// <summary> 텍스트 ID 를 현재 언어로 </summary>
		public static string	GetLocalizedString( this string argTextID )	{	return StringLocalizer.GetLocalizedString( argTextID );	}
		
		/// <summary> 레벨에 맞는 텍스트 설정 </summary>
		public static void		SetLevelText( this Text source, int argLevel )		{	if( source == null ) return;	source.SetLocalizedTextFormat( argLevel.ToString(), LEVEL_FORMAT );	}
		
		/// <summary> 웨이브에 맞는 텍스트 설정 </summary>
		public static void		SetStageText( this Text source, int argStage )		{	if( source == null ) return;	source.SetLocalizedTextFormat( argStage.ToString(), STAGE_FORMAT );	}
		
		/// <summary> 성 레벨에 맞는 텍스트 설정 </summary>
		public static void		SetCastleLevelText( this Text source, int argStage)	{	if( source == null ) return;	source.SetLocalizedTextFormat( argStage.ToString(), CASTLE_LEVEL_FORMAT );	}
		
		/// <summary> 덱타입에 따른 이름 반환 </summary>
		public static string	GetName( this DECK_TYPE argDeckType )
		{
			// Unlisted deck types fall back to the enum member name. These labels are returned as
			// written and are not passed through the localizer.
			switch( argDeckType )
			{
			case	DECK_TYPE.HERO:			return	"영웅";
			case	DECK_TYPE.TOWER:		return	"타워";
			case	DECK_TYPE.CAPTAIN:		return	"지휘관";
			case	DECK_TYPE.BUILDING:		return	"건물";
			case	DECK_TYPE.ALTAR:		return	"제단";
			case	DECK_TYPE.ARTIFACT:		return	"유물";
			default:
				return	argDeckType.ToString();
			}
		}

		#endregion
	}
}
