using UnityEngine;

namespace FenbeTia
{
	/// <summary>
	/// 여러 수치 정보
	/// </summary>
	public class NConstant
	{
		#region Resource Paths

		public const string DefaultSkillName	= "DefaultAttack";				///< Unit DefaultAttack Name
		/// <summary>
		/// HH gives 24-hour time. In .NET the '/' and ':' in a custom format are replaced by the
		/// current culture's date and time separators, so the output can differ from this literal
		/// unless an invariant culture is passed.
		/// </summary>
		public const string DateTimeToStringFormat = "yyyy/MM/dd HH:mm:ss";     ///< DateTime.ToString 변환 포멧..

		public const string IncreaseManaRateOnDelayingHallUpBuffName = "IncreaseManaRateOnDelayingHallUp";
        
		public const int MinionSequentialSpawnDelayTick = 2;                    ///< 유닛 순차생성 지연 틱

		public const float IndicatorOffsetY = 0.5f;                             ///< 영웅 인디케이터 오프셋
		public const float SpawnEffectOffsetY = 0.1f;                           ///< 유닛 스폰 Effect 오프셋

		#endregion

		#region Notice URL

		private static readonly string NOTICE_URL_KOREAN = "https://notice.example/castle-update/%ED%95%9C%EA%B5%AD%EC%96%B4";
		private static readonly string NOTICE_URL_ENGLISH = "https://notice.example/castle-update/english";

		public static string GetNoticeURL(ObvaTro.StringLocalizer.LANGUAGE argLanguage)
		{
			// 중국 쪽 상점에서 들어갈 공지 URL ( 임시처리 )
			return "https://notice.example/castle-update-cn";
		}

		#endregion

		#region Market URL

		public class Market
		{
			public static readonly string MARKET_URL = "https://play.google.com/store/apps/details?id=com.syleto.fenbetia";
		}

		#endregion

        #region Layer Name

        public class Layer
		{
			/// <summary>
			/// Resolved once, when the class is first used. NameToLayer returns -1 for a name
			/// missing from the project's layer settings, so a renamed layer yields -1 here without
			/// any error.
			/// </summary>
			public static readonly int Default = LayerMask.NameToLayer("Default");
			public static readonly int UI = LayerMask.NameToLayer("UI");
			public static readonly int Ground = LayerMask.NameToLayer("Ground");
			public static readonly int Billboard = LayerMask.NameToLayer("Billboard");

			public static readonly int PlayerLeft = LayerMask.NameToLayer("PlayerLeft");
			public static readonly int PlayerRight = LayerMask.NameToLayer("PlayerRight");
			public static readonly int BothAttackObj = LayerMask.NameToLayer("BothAttackObj");
			public static readonly int LeftAttackObj = LayerMask.NameToLayer("LeftAttackObj");
			public static readonly int RightAttackObj = LayerMask.NameToLayer("RightAttackObj");
			public static readonly int MapObject = LayerMask.NameToLayer("MapObject");

			/// <summary>
			/// Unlike the layer indices above, these are bit masks (1 &lt;&lt; index) for physics
			/// queries; do not assign them to gameObject.layer.
			/// </summary>
			public class Mask
			{
				/// <summary>
				/// GetMask returns 0 when the layer name is missing, so a query using it hits
				/// nothing.
				/// </summary>
				public static readonly int Ground = LayerMask.GetMask("Ground");
			}

            #region No LayerMask

			/// <summary>
			/// 전투 카드, 유닛 지휘관 카드 (우선 -1
			/// 가이드 제스처 ( 항상 우선은 카드보다 뒤에 나와야 함.
			/// </summary>
			public static readonly int BattleCardSortingOrder = 10;
			/// <summary>
			/// Derived so the guide gesture stays one order above the cards (11 while cards are
			/// 10); a higher sorting order is drawn later, on top of the cards.
			/// </summary>
			public static readonly int GuideGestureSortingOrder = BattleCardSortingOrder + 1;

			#endregion
		}

        #endregion

        #region Sound Name

        /// <summary>
        /// 객체 사운드 이름
        /// </summary>
        public class Sound
		{
			#region Popup

			/// <summary>
			/// 일반 팝업 열기 SFX 이름
			/// </summary>
			public const string PopupNormal = "SFX_PopupAppear";

			/// <summary>
			/// 주의 팝업 열기 SFX 이름
			/// </summary>
			public const string PopupCaution = "SFX_PopupCaution";

			/// <summary>
			/// 카드 레벨업 팝업 열기 SFX 이름
			/// </summary>
			public const string PopupCardUpgrade = "SFX_CardUpgrade";

			/// <summary>
			/// 레벨업 팝업 열기 SFX 이름
			/// </summary>
			public const string PopupLevelUp = "SFX_LevelUp";

			#endregion

			#region Layout

			public const string SceneChangeIn = "SFX_SceneChangeIn";		///< 메인 컨텐츠 씬 닫힘
			public const string SceneChangeOut = "SFX_SceneChangeOut";		///< 메인 컨텐츠 씬 열림
            /// <summary>
            /// The constant name and value differ: LayoutChange maps to the key
            /// SFX_SceneChangeNormal.
            /// </summary>
            public const string LayoutChange = "SFX_SceneChangeNormal";     ///< 레이아웃 변경 효과음

			#endregion
			
			#region Gain Reward

            /// <summary>
            /// 일반 알림 SFX
            /// </summary>
            public const string NoticeGeneral = "SFX_NoticeGeneral";

            /// <summary>
            /// 골드 획득 SFX
            /// </summary>
            public const string GainGold = "SFX_GainGold";

            /// <summary>
            /// 보석 획득 SFX
            /// </summary>
            public const string GainGem = "SFX_GainGem";

            /// <summary>
            /// 먼지 획득 SFX
            /// </summary>
            public const string GainDust = "SFX_GainDust";

            /// <summary>
            /// 경험치 획득 SFX
            /// </summary>
            public const string GainExp = "SFX_GainExp";

            /// <summary>
            /// 카드 획득 SFX
            /// </summary>
            public const string GainCard = "SFX_GainCard";

            /// <summary>
            /// 새로운 카드 획득 SFX
            /// </summary>
            public const string GainNewCard = "SFX_GainNewCard";

            /// <summary>
            /// 카드 제작 SFX
            /// </summary>
            public const string CardCraft = "SFX_CardCraft";

            /// <summary>
            /// 상자 개봉 SFX
            /// </summary>
            public const string ChestOpen = "SFX_ChestOpen";
			public const string GainChestCard = "SFX_GainChestCard";                 

            /// <summary>
            /// 상점 구매 SFX
            /// </summary>
            public const string Purchase = "SFX_Purchase";

			#endregion

			#region Unit Deck

			/// <summary>
			/// 덱 해금 SFX
			/// </summary>
			public const string DeckUnlock = "SFX_DeckUnlock";

			#endregion

			#region Arena

			/// <summary>
			/// 아레나 승급 보상 SFX
			/// </summary>
			public const string ArenaUp = "SFX_ArenaUp";

			#endregion

			#region Battle

            /// <summary>
            /// 전투 시작 SFX
            /// </summary>
            public const string BattleStart = "SFX_BattleStart";

			/// <summary>
			/// 종족진화 완료 SFX
			/// </summary>
			public const string TierUpComplete = "SFX_TierUpComplete";
			public const string TierUpgrading = "SFX_TierUpgrading";   ///< 레벨업 준비중

            public const string Warning = "SFX_Warning";        ///< 경고 발생
            public const string Impossible = "SFX_Impossible";  ///< 불가 알림

            public const string ManaUse = "SFX_ManaUse";                        ///< 마나 사용 SFX
			public const string MinionUpgrade = "SFX_MinionUpgrade";            ///< 미니언 레벨업 SFX
			public const string AddSpell = "SFX_AddSpell";						///< 마법 추가 (주문서)
			public const string NoticeTimeLeft = "SFX_NoticeTimeLeft";          ///< 전투시간 임박 SFX
			public const string TypingScript = "SFX_Script";                    ///< 스크립트 타이핑 SFX

            /// <summary> 전투 승리 SFX </summary>
            public const string BattleVictory = "SFX_BattleVictory";

            /// <summary> 전투 패배 SFX </summary>
            public const string BattleDefeat = "SFX_BattleDefeat";

            /// <summary> 전투 무승부 SFX </summary>
            public const string BattleDraw = "SFX_BattleDraw";


            #endregion
        }

        #endregion

        #region Keys

        public class Asset
		{
			#region Localizing 

			/// <summary>
			/// Folder prefixes relative to a Resources folder. The trailing slash is part of the
			/// value, so a file name is appended directly, e.g. "Tables/" + name.
			/// </summary>
			public const string ResourcesLocalizationPath = "Localization/";    ///< Resources 아래 Localization 경로
			public const string ResourcesTablePath = "Tables/";    ///< Resources 아래 Table 경로

            #endregion

            /// <summary>
            /// 유닛 미니 상태바 UI.
            /// </summary>
            /// <returns>The mini status user interface name.</returns>
            /// <param name="unitObjType">Unit object type.</param>
            public static string GetMiniStatusUiName(UnitObjectType unitObjType, bool isAlly)
			{
				// The enum member name is embedded as text, so renaming a UnitObjectType member
				// changes the result: "MiniStatusUi", then the member name, then "_Ally" or
				// "_Enemy".
				var targetString = $"MiniStatusUi{unitObjType}{((isAlly) ? "_Ally" : "_Enemy")}";
				return targetString;
			}
            
			public static string GetShadowName(bool isAlly)
            {
				// Gives "hero_shadow_Ally" or "hero_shadow_Enemy". The suffixes repeat the Name
				// team-colour postfix literals instead of reading them, so a change there must be
				// repeated here.
				return $"hero_shadow{ (isAlly ? "_Ally" : "_Enemy") }";
			}
            
			#region Name

			public class Name
			{
				public const string AttackBox = "AttackBox";                            ///< 공격 박스
				public const string AttackSphere = "AttackSphere";                      ///< 공격 구체
				public const string BillboardText = "BillboardText";                    ///< 빌보드(항상 카메라 정방향을 바라봄) 로 생성되는 텍스트
				public const string FloatingText = "FloatingText";                      ///< 플로팅 텍스트
				public const string CriticalHitFloatingText = "CriticalHitFloatingText";///< 크리티컬 히트 플로팅 텍스트

				/// <summary>
				/// These are the same "_Ally" and "_Enemy" literals written out in
				/// GetMiniStatusUiName and GetShadowName; keep all three in step.
				/// </summary>
				public const string AllyTeamColorResourcePostFix = "_Ally";				///< TeamColorResource AllyPostFix
				public const string EnemyTeamColorResourcePostFix = "_Enemy";			///< TeamColorREsourcePostFix EnemyPostFix
            }

			#endregion

            #region AnimationName
            public class AnimationName
			{
				public const string Walk = "walk";
				public const string Wait = "wait";
				public const string Death = "death";
				public const string AttackReady = "attackready";
				public const string Knockdown = "knockdown";
				public const string Stun = "stun";
            }
            #endregion

            #region Path

            public class Path
			{
				public const string ResourceSkillDescPath = "tables/skilldesc/";				///< 스킬 설명 Ui 테이블 리소스 경로
			}

			#endregion

		}

		#endregion
	}
}
