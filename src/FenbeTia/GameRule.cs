/*
 * Holds the game's tuning values. A static constructor reads tables/GameRule.json, deserializes it
 * into one GameRule instance exposed as Data, and then derives one extra value from the loaded
 * numbers. Static members supply the fixed simulation step and the file-name pieces for battle
 * records and replays. Two small helpers turn a winning side into a result for the local player
 * and check the configured match timeout. Loading happens the first time any static field,
 * property or method of GameRule is used, so Data is ready by the time any of them returns.
 */
using UnityEngine;
using ObvaTro;
using ObvaTro.EncryptType;

namespace FenbeTia
{
	public class GameRule
	{
		/// <summary>
		/// Simulation step in seconds: a third of a second split into ten, about 0.0333 s, which is
		/// 30 steps per second. NGameController builds its tick length from the same expression in
		/// its own private constant and does not read this one.
		/// </summary>
		public const float FixedDeltaTime = 0.333333333f / 10;

		public static string BattleRecordListFileExtention = "battlelist";
		/// <summary>
		/// Part of every key built by MakeBattleRecordKey. Changing it changes every user's record
		/// file name, so keys built under the old number are no longer produced.
		/// </summary>
		public static int BattleRecordKeyVersion = 2; // 배틀 기록 키에 사용되는 버전 정보
		public const byte VictoryHonorPointMax = 3;
        public const string ReplayDataFileExtention = "replay";
		public static int ReplayFileVersion = 2;  // 리플레이 파일 버전 정보

        /// <summary>
        /// Joins uid, an underscore, the key version, a dot and the extension. With uid 42 and
        /// version 2 the result is 42_2.battlelist. The static version field is read at call time,
        /// so its current value is used.
        /// </summary>
        public static string MakeBattleRecordKey(int uid)
        {
            return string.Format("{0}_{1}.{2}", uid, BattleRecordKeyVersion, BattleRecordListFileExtention);
        }
        
        // Game Rule Data
        public static GameRule Data { get; private set; }
		/// <summary>
		/// Every instance field from here down is filled by deserializing the JSON table in the
		/// static constructor. Of these, only SqrAttackObjectDestroyDistance is assigned in this
		/// code.
		/// </summary>
		public string StoragePath;

		public int				UserTutorialEnterCampaignPageUserLevel;
		public int 				UserTutorialPvpWinCondition1;

		public int				UserNameMinLength;
		public int				UserNameMaxLength;
		public int				TeamNameMaxLength;

		public int				DeckSlotMax;
		public string 			SpecialCharacters; // 계정, 이름, 동호회 이름, PVP 길드 이름 특수문자 표

		public int				SummonerCardMax;
		public int				ChampionCardMax;
		public int				GoldMax;
		public int				GemMax;
		public int				DustMax;

		public int				GuildMemberCountMax;
		public int				CreateGuildGoldCost;
		public int				GuildLimitRating;
		public double			GuildDonationRequestCoolTime;
		public double			GuildDonationResponseCoolTime;
		public float			GuildSearchWaitSecond;
		public int				GuildDonationGainExp;
		public int				GuildDonationGainGold;
		public int				GuildDonationSummonerCardValue;
		public int				GuildIconCount;

		public int 				SummonerCardBuyCountMax;
		public int 				ChampionCardBuyCountMax;
		public int				TodayItemRefeshTime;
		public int 				SummonerCardPickCount;
		public int 				ChampionCardPickCount;
		public int 				SpellCardPickCount;
		public int 				ShopAdReward;
		public int 				ShopAdCoolTime;
		public int				ShopUpgradePackSlotCount;
		public int				ShopTodayProductSlotCount;
		public int 				ShopArenaProductExpireHour;
		public int 				ShopArenaProductReappearDay;

        public int 				NewsSlotCount;
        
		public bool UseFloatingText;
		public bool UseEffects;
		public bool UseSharedMaterials;

		public int 				ChampionManaUnitMax;
		public int 				ChampionCardSlotCount;
		public int 				ChampionTotalManaBarCount;
		public float 			ChampionStartManaBarCount;
		public float 			ChampionManaRegenerationAmountPerTick;
		public float 			MaxChampionManaRegenerationSpeed;
		public int 				SpellCardSlotCount;
		public int				RuneSlotCount;
		public int[]			RuneRequiredUserLevels;
		public int				RuneUnlockTierLevel;
		public int[] 			PhaseChangeTime;         // 진화
		public int 				GameTimeOutSeconds;
		public int 				GameDisconnectTimeOutSeconds;
		public int 				GameDisconnectTimeOutFloorOffset;

		public int 				ManaUnitMax;
		public int 				TotalManaBarCount;
		public int 				InitManaBarCount;
		public float 			ManaRegenerationTickSeconds;
		public float 			ManaRegenerationAmountPerTick;
		public float 			AllowedReservationTimeSeconds;

		public float			AttackObjectDestroyDistance;
		/// <summary>
		/// Derived, not taken from the table: the static constructor overwrites it with
		/// AttackObjectDestroyDistance squared, so 5 becomes 25. A square can be compared with
		/// squared distances without taking a square root. Any value present in the JSON is
		/// replaced.
		/// </summary>
		public float			SqrAttackObjectDestroyDistance;
		public float			ChangeTargetDistance;

		public int				BattleSpellCardSlotCount;
        public float 			FillBattleCardSlotCoolTimeSeconds;
        public double           StartGameDelayTime;

		public float 			CameraWalkDurationTime;
		public float			GameTickDelayTime;
		public float 			SpellExecuteDelayTime;
		public float			SpawnChampionExecuteDelayTime;
        public float            IndicatorPositionOffset;
        public int              MaxChampionGrade;
        public float[]          PhysicalDamagePercentageEachGrade;
        public float[]          AbilityPowerPercentageEachGrade;
        public float[]          HpPercentageEachGrade;
        public float[]          ChampionRespawnCoolTimeSecondsEachGrade;
        public float            RecoverHpRatioOnGradeUp;
        public float            ChampionRespawnCoolTimeAfterDespawnSkill;

        public byte              LimitPvpGoldRewardCountPerDay;
        public byte              HonorChestPointOnSummonerDead;
        public int              NormalChestSlotCount;
		public int 				HonorChestStackableTimeSecond;
		public byte 			HonorChestPointEach;
		public byte 			HonorChestCountMax;
		public int 				FreeChestCountMax;
		public int 				FreeChestOpenableTimeSecond;

        public int              SummonerTypeCountForAdjustWeight;
        public int              SummonerMultiplyFactorForAdjustWeight;
        public int              ChampionTypeCountForAdjustWeight;
        public int              ChampionMultiplyFactorForAdjustWeight;
        public bool             FixedPvPCardLevel;                      // PvP Card 레벨 고정 여부 (Temporary)

        public float			LimitAngleForRefresTeamForward;			//Reset team forward fixed 180 when angle over 10

		public int				AiDefaultId;
		public int 				AiCombatPowerSumOtherLine;
		public int 				AiCombatPowerDiffOtherLine;
		public int 				AiManaCostValuation;
		public float 			AiTimeForMovingUnitPosition;
		public float 			AiMinimumHpRatioForActiveSkill;

		public float			AiManaValueFromFightingToRest;
		public float			AiChampionManaValueFromFightingToRest;
		public float			AiCombatPowerValueFromFightingToRest;
		public float			AiCombatPowerValueFromRestToFighting;
		public float 			AiSpawnAdjustOffsetOfFrontBattleLine;
		public float 			AiBackwardDistanceOfFrontUnitForRangeSpell;
		public float 			AiRangeOfHonorBuildingForSpawnPosition;
		public float 			AiValueAdjustFactorOfCounterType;
		public int 				AiValidTokenUnitCount;
		public int 				AiValidSmallUnitCount;
		public int 				AiSamplingMaxCount;
		public int 				AiCombatPowerToUseDefenceUnit;
		public int	 			AiCombatPowerToUseOpeningUnit;
		public int	 			AiAllyTotalCombatPowerToUseOpeningUnit;
		public int	 			AiCombatPowerToSpawnSupportChampion;
		public float 			AiOffsetToSpawnChargeUnit;
		public float 			AiOffsetToSpawnAssaultUnit;
		public int 				AiDecreaseValueToSpawnAssaultUnit;
		public int 				AiDistanceToSpawnAssaultUnit;

		public int 				PostBoxSizePerUser;
		public int 				ExpireDurationDayOfGift;
		public int 				ExpireDurationDayOfMail;
		public int 				DailyRewardCount;

        public int[]            NeedCumulativeExpEachGrade;                         // 챔피언 Grade Up을 위해 필요한 누적 경험치
        public int              AdditionalExpPerGradeOnKillingChampion;             // 챔피언을 처치했을 때 획득하는 추가 경험치
        public float            GainExpLimitDistance;                               // 경험치를 획득할 수 있는 유효 거리
        public int              InPlayChampionExpPerSec;                            // PlayIn 상태의 경험치 획득량
        public int              OnStayChampionExpPerSec;                            // OnStay 상태의 경험치 획득량
        public int 				EnableActiveSkillFromThisChampionGrade;             // Skill 사용이 가능한 Grade
        public float			DecreaseRateChampionManaOnOverflow;					// 챔피언 스킬 매나 오버 시 하락 비율
        public float 			DecreaseRateChampionManaOnSuperOverflow;             // 챔피언 스킬 매나 Super 오버 시 하락 비율
        public bool				UseRightPlayerModeForOfflineCampainTest;			// Offline 상태의 오른쪽 유저 AI 동작 테스트 옵션
		public float 			HpBarGradationUnit;                                 // 체력바 Gradation 단계
		public int 				DaysRequiredToReregister;
		public bool 			UseCheatSpell;
		public int 				CheatSpellId;

		public int 				PreGameTutorialNotCompletedTextId;
		public int 				TutorialTipDialogCloseButtonTextId;
		public int 				TutorialGameLoadingTextId;

		public float 			ShowExtendAreaIndicatorDuration;

		public int				UserLevelForGuildMenuUnlock;

		public int BeginnerTierLevel;
		public float RateOfAllyGuardianLowHpAnimation;
		public int MaxBattleLogPreserveCount;
		public int MaxBattleLogPreserveDays;
		public int MaxReplayDataPreserveDays;
		public int MaxGuildChatPreserveCount;
		public int MaxGuildChatPreserveDays;
		public int MaxQuestDailyRenew;

		public float BGMFadeOutTime;
		public float EventNoticeShowTime;

		public string[] SupportedMapPrefabNames;
    
		/// <summary>
		/// Runs once, before the first use of any static field, property or method of GameRule.
		/// Constants such as VictoryHonorPointMax are compiled into their callers and do not
		/// trigger it.
		/// </summary>
		static GameRule()
		{            
            string gameRuleData = NResourceManager.LoadFileFromResources("tables/GameRule.json", true);
            // If the table text is missing or empty, this logs an error and returns at once. Data
            // then keeps its default value and the squared distance below is never computed.
            if (string.IsNullOrEmpty(gameRuleData))
            {
                DebugEmpty.LogError("GameRule() is failed - loading failed");
                return;
            }
            else
            {
                GameRule.Data = JsonHelper.DeserializeObject<GameRule>(gameRuleData, null);
                // Text that was read but did not deserialize still leaves an object to work with.
                // A fresh GameRule with every field at its type default is stored, and the error
                // is logged.
                if (GameRule.Data == null)
                {
                    GameRule.Data = new GameRule();
                    DebugEmpty.LogError("GameRule() is failed - parsing failed");
                }
            }

            // Reached on both the parsed path and the fallback path. On the fallback path the
            // source distance is 0, so the square is 0 as well.
            GameRule.Data.SqrAttackObjectDestroyDistance = GameRule.Data.AttackObjectDestroyDistance * GameRule.Data.AttackObjectDestroyDistance;
        }

		/// <summary>
		/// Maps the battle outcome to the local player's view. A winner of TeamSide.None always
		/// gives Draw, whatever myTeamSide is; otherwise the result is Victory when the sides match
		/// and Defeat when they differ.
		/// </summary>
		public static GameResult GetGameResult(TeamSide winnerSide, TeamSide myTeamSide)
		{
			if (winnerSide == TeamSide.None)
			{
				return GameResult.Draw;
			}
			else
			{
				return (myTeamSide == winnerSide) ? GameResult.Victory : GameResult.Defeat;
			}
		}

		/// <summary>
		/// Reports whether the configured match timeout is at most 600 seconds: 600 gives true and
		/// 601 gives false. It needs Data to be set, which the static constructor does unless the
		/// table text was empty.
		/// </summary>
		public static bool IsTimeOverCheck()
		{
			int turnTime = GameRule.Data.GameTimeOutSeconds;
			return turnTime <= 600;
		}
	}
}
