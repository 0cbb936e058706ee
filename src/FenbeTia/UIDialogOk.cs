/*
 * Turns game, shop, network and guild failure events into one title-and-message popup. Start
 * subscribes a handler to each static event, and OnDestroy removes the same handlers, so the two
 * lists must stay in step. Each handler checks its inputs, fills the title and message through the
 * SetTitle and SetMessage overloads, and then calls Open, in some cases with a confirm callback.
 * Several handlers return early and show nothing when their data is null or their case is
 * excluded.
 */
using System;
using UnityEngine;
using ObvaTro;
using Syleto.Obnenor;

namespace FenbeTia
{
	/// <summary>
	/// m_txtTitle, m_txtMessage, Open and Close are inherited from UIPopupOk; this class only adds
	/// handlers that fill the two text fields and then open or close the popup.
	/// </summary>
	public class UIDialogOk : UIPopupOk
	{
		/// <summary>
		/// Without a title component the call does nothing, so handlers still reach Open and show a
		/// popup with only a message.
		/// </summary>
		void SetTitle(string argText)
		{
			if (m_txtTitle == null) {
				return;
			}

			// 타이틀은 번역처리
			TextEx.SetLocalizedText(m_txtTitle, argText);
		}

		/// <summary>
		/// argText fills the {0} slot of argFormat. For example, SetTitle("GEM name", "[{0}] 부족")
		/// passes both to TextEx, which builds the title from them.
		/// </summary>
		void SetTitle(string argText, string argFormat)
		{
			if ( m_txtTitle == null ) {
				return;
			}

			// 타이틀은 번역처리
			TextEx.SetLocalizedTextFormat(m_txtTitle, argText, argFormat);
		}

		/// <summary>
		/// Passes the whole string as one text. Callers that build a message with string.Format
		/// themselves, such as OnFailedEquipItem, use this overload.
		/// </summary>
		void SetMessage(string argText)
		{
			if ( m_txtMessage == null ) {
				return;
			}

			// 메시지는 번역처리
			TextEx.SetLocalizedText(m_txtMessage, argText);
		}

		/// <summary>
		/// Same argument order as the title overload: the value comes first and the format string
		/// second.
		/// </summary>
		void SetMessage(string argText, string argFormat)
		{
			if ( m_txtMessage == null ) {
				return;
			}

			// 메시지는 번역처리
			TextEx.SetLocalizedTextFormat(m_txtMessage, argText, argFormat);
		}

		/// <summary>
		/// Confirm callback for the update and connection popups. It opens the market URL and then
		/// quits, so the URL has to be opened before the quit call.
		/// </summary>
		void OnClickClientUpdate()
		{
			Application.OpenURL(NConstant.Market.MARKET_URL);

			QuitApplication();
		}

		/// <summary>
		/// Public and static so it can be called without a dialog instance. Application.Quit runs
		/// only when the SDK's Exit returns false.
		/// </summary>
		public static void QuitApplication()
		{
			if (ObnenorSDKManager.Exit() == false)
			{
				Application.Quit();
			}
		}

		/// <summary>
		/// The switch acts as a deny list: any currency that is not listed goes on to build the
		/// popup.
		/// </summary>
		void OnNotEnoughCurrency(CURRENCY argCurrency, double argRequired)
		{
			// 해당 재화일때는 이 팝업이 노출되면 안된다 (체크해서 팝업이 안뜨도록)
			switch(argCurrency)
			{
				case CURRENCY.GOLD:
				case CURRENCY.MEDAL:
				case CURRENCY.ITEM_CHEST:
				case CURRENCY.RAID_KEY:
				case CURRENCY.UNIT_CARD:
				case CURRENCY.GEM:
					return;

				default:
					break;
			}

			// The title and the message both use the currency name as their {0} value, each with
			// its own format.
			string currencyName = argCurrency.GetName();
			string format = "[{0}]이(가) 부족합니다.";

			// Only skill points get an extra sentence, saying they are earned through user
			// level-ups. For every other currency the format stays a single sentence.
			if (argCurrency == CURRENCY.SKILL_POINT) {
				format += " 유져 레벨업을 통해서 획득할 수 있습니다.";
			}

			SetTitle(currencyName, "[{0}] 부족");
			SetMessage(currencyName, format);

			Open();
		}

		void OnUserSkillReset()
		{
			SetTitle("특성 초기화");
			SetMessage("특성이 초기화 되었습니다.");

			Open();
		}

		void OnNoSkillPointToReset()
		{
			SetTitle("초기화 불가");
			SetMessage("이미 초기화 상태입니다.");

			Open();
		}

		/// <summary>
		/// For argNeedLevel 15, the message format "[유져 레벨 {0}] 이상이 되어야 합니다." receives "15".
		/// </summary>
		void OnNotEnoughPlayerLevel(int argNeedLevel)
		{
			SetTitle("유져 레벨 부족");
			SetMessage(argNeedLevel.ToString(), "[유져 레벨 {0}] 이상이 되어야 합니다.");

			Open();
		}

		/// <summary>
		/// A null or empty argMessage keeps the default title; otherwise the caller's text becomes
		/// the title. argNeedClear only picks the wording: with argNeedStage 30 and true, the
		/// message is the 'clear wave 30' format, and with false it is the 'reach wave 30' format.
		/// </summary>
		void OnNotEnoughStageProgress(int argNeedStage, bool argNeedClear, string argMessage)
		{
			if (string.IsNullOrEmpty(argMessage)) {
				SetTitle("웨이브 진행도 부족");
			} else {
				SetTitle(argMessage);
			}

			if (argNeedClear) {
				SetMessage(argNeedStage.ToString(), "[웨이브 {0}] 클리어 해야 합니다.");
			} else {
				SetMessage(argNeedStage.ToString(), "[웨이브 {0}] 까지 도달해야 합니다.");
			}

			Open();
		}

		/// <summary>
		/// Both a null unit and a unit whose unitID has no table row end the call silently with no
		/// popup.
		/// </summary>
		void OnNotEnoughUnitLevel(UserUnit argUserUnit, int argNeedLevel)
		{
			if (argUserUnit == null) {
				return;
			}

			Unit unitData = Unit.GetTableData(argUserUnit.unitID);
			if (unitData == null) {
				return;
			}

			SetTitle(unitData.Name, "[{0}] 레벨 부족");
			SetMessage(argNeedLevel.ToString(), "{0} 레벨 이상이어야 합니다.");

			Open();
		}

		/// <summary>
		/// Handles both shop and in-app purchase success. Gacha tabs, and the one product Id
		/// checked below, show no confirmation here.
		/// </summary>
		void OnShopBuySuccess(NShopData argShopData)
		{
			if (argShopData == null) {
				return;
			}

			if (argShopData.shopTab == SHOP_TAB.ITEM_GACHA || argShopData.shopTab == SHOP_TAB.GACHA) {
				return;
			}

			if (argShopData.Id == 9001009) {
				return;
			}

			SetTitle("구매 완료");
			SetMessage(argShopData.productName, "[{0}] 상품의 구매가 완료되었습니다.");

			Open();
		}

		/// <summary>
		/// The record only gives the shopID, so the product name and buy type are read from the
		/// shop table. DAILY uses a text key as its format, ACCOUNT uses an inline sentence, and
		/// any other buy type passes string.Empty as the format.
		/// </summary>
		void OnShopRecordIsBuyLimit(ShopRecord argShopRecord)
		{
			if (argShopRecord == null) {
				return;
			}

			NShopData tableData = NShopData.GetTableData(argShopRecord.shopID);
			if (tableData == null) {
				return;
			}

			SetTitle("구매 실패");

			string format = string.Empty;
			if (tableData.buyType == BUY_TYPE.DAILY) {
				format = "TXT_SHOP_DAILY_LIMIT_FAILED";
			} else if (tableData.buyType == BUY_TYPE.ACCOUNT) {
				format = "[{0}] 상품은 더 이상 구매할 수 없습니다.";
			}

			SetMessage(tableData.productName, format);

			Open();
		}

		/// <summary>
		/// Same lookup as the buy-limit case. The expired message is given as a text key rather
		/// than an inline sentence.
		/// </summary>
		void OnShopRecordIsExpired(ShopRecord argShopRecord)
		{
			if (argShopRecord == null) {
				return;
			}

			NShopData tableData = NShopData.GetTableData(argShopRecord.shopID);
			if (tableData == null) {
				return;
			}

			SetTitle("구매 실패");
			SetMessage(tableData.productName, "TXT_SHOP_EXPIRED_FAILED");

			Open();
		}

		void OnRewardVideoUnavailable()
		{
			SetTitle("광고 보기 실패");
			SetMessage("지금은 광고를 볼수 없습니다. 잠시 후에 다시 시도해 주세요.");

			Open();
		}

		void OnNotEnoughEquipItemSpace()
		{
			SetTitle("장비 저장소 부족");
			SetMessage("TXT_INVENTORY_FULL");

			Open();
		}

		/// <summary>
		/// Only EQUIP_TYPE gets a detailed message. Names are localized here with
		/// GetLocalizedString because the finished sentence goes to SetMessage as one string. A
		/// null unit falls back to "이", which fits in front of "유닛은"; a null item leaves the
		/// equipment slot empty.
		/// </summary>
		void OnFailedEquipItem(EquipItemData argItemData, Unit argUnitData, EQUIP_ERROR argEquipError)
		{
			SetTitle("장비 장착 실패");

			if (argEquipError == EQUIP_ERROR.EQUIP_TYPE) {

				string unit = "이";
				if (argUnitData != null) {
					unit = "[" + argUnitData.Name.GetLocalizedString() + "]";
				}			

				string equip = string.Empty;
				if (argItemData != null) {
					equip = "[" + argItemData.type.GetName().GetLocalizedString() + "]";
				}

				SetMessage(string.Format("{0} 유닛은 {1}을(를) 착용할 수 없습니다.", unit, equip));
			} else {
				SetMessage("장비를 장착할 수 없습니다.");
			}

			Open();
		}

		/// <summary>
		/// Errors not listed in the switch leave format as string.Empty, and the popup still opens
		/// with it.
		/// </summary>
		void OnItemMergeFailed(ITEM_MERGE_ERROR argMergeError)
		{
			SetTitle("장비 합성 실패");

			string format = string.Empty;

			switch (argMergeError) {
				case ITEM_MERGE_ERROR.NOT_ENOUGH_MATERIAL:
					format = "합성 재료가 부족합니다.";
					break;
				case ITEM_MERGE_ERROR.WRONG_MATERIAL:
					format = "잘못된 재료입니다.";
					break;
				case ITEM_MERGE_ERROR.EQUIPPED_MATERIAL:
					format = "장착중인 장비는 재료로 쓸 수 없습니다.";
					break;
			}

			SetMessage(format);
			Open();
		}

		/// <summary>
		/// argRaidID does not affect the text; every raid uses the same message.
		/// </summary>
		void OnNotOpenRaid(int argRaidID)
		{
			SetTitle("보스 소환 실패");
			SetMessage("이전 보스를 클리어 해야 합니다.");

			Open();
		}

		/// <summary>
		/// NONE maps to the 'cannot expand further' message and CAPACITY_LIMIT to a text key. Any
		/// other value passes string.Empty.
		/// </summary>
		void OnStorageLevelUpFailed(STORAGE_LEVELUP_ERROR argError)
		{
			SetTitle("저장소 확장 실패");

			string format = string.Empty;

			if (argError == STORAGE_LEVELUP_ERROR.NONE) {
				format = "더 이상 확장할 수 없습니다.";
			} else if (argError == STORAGE_LEVELUP_ERROR.CAPACITY_LIMIT) {
				format = "TXT_CONQUEST_LEVELUP_FAILED_CAPACITY_LIMIT";
			}

			SetMessage(format);
			Open();
		}

		/// <summary>
		/// Passing OnClickClientUpdate means that confirming sends the user to the market and
		/// closes the app.
		/// </summary>
		void OnInvalidClientVersion()
		{
			SetTitle("업데이트 필요");
			SetMessage("최신 버전으로 업데이트를 해야 합니다.");

			Open(OnClickClientUpdate);
		}

		void OnBlackListUser()
		{
			SetTitle("정책위반 유져");
			SetMessage("사용할 수 없습니다.");

			Open();
		}

		/// <summary>
		/// Uses the same update-and-quit confirm action as the invalid-version popup.
		/// </summary>
		void OnInvalidBuild()
		{
			SetTitle("해킹된 빌드");
			SetMessage("정상적인 방법으로 앱을 설치해야 합니다.");

			Open(OnClickClientUpdate);
		}

		void OnNetworkConnectionCheckFailed()
		{
			SetTitle("인터넷 연결 필요");
			SetMessage("TXT_NETWORK_CONNECTION_FAILED");

			Open(OnClickClientUpdate);
		}

		void OnNotLogIn()
		{
			SetTitle("서버 접속 실패");
			SetMessage("TXT_SERVER_CONNECTION_FAILED");

			Open(OnClickClientUpdate);
		}

		void OnNotBuyUnit(int argUnitID)
		{
			SetTitle("미보유 유닛");
			SetMessage("유닛을 보유 하고 있지 않습니다.");

			Open();
		}

		/// <summary>
		/// string.Format calls the exception's ToString, so the message can hold the full type name
		/// and stack text; a null exception formats as empty.
		/// </summary>
		void OnErrorWebSocket(Exception argException, string argErrorMsg)
		{
			SetTitle("서버 연결 실패");
			SetMessage(string.Format("Exception : {0}\nMessage : {1}", argException, argErrorMsg));

			Open();
		}

		/// <summary>
		/// The same event can carry successful messages, which are ignored, so only failures with
		/// an action name and reason are shown.
		/// </summary>
		void OnErrorServerAction(RecvMessage argMessage)
		{
			if ( argMessage == null || argMessage.isSuccess ) {
				return;
			}

			SetTitle("서버 요청 실패");
			SetMessage(string.Format("Request : {0}\nReason : {1}", argMessage.actionName, argMessage.errorMsg));

			Open();
		}

		/// <summary>
		/// The loop looks for any non-null message whose actionName is not "wave" and stops at the
		/// first one. Example: ["wave", null] opens nothing; ["wave", "login"] opens the popup. An
		/// empty array also opens nothing.
		/// </summary>
		void OnServerConnectionFailed(SendMessage[] argFailedMsgs)
		{
			if ( argFailedMsgs == null ) {
				return;
			}

			// 웨이브 송신 실패는 제외
			bool ignoreWave = false;
			for ( int i = 0, count = argFailedMsgs.Length; i < count; i++ ) {
				if ( argFailedMsgs[i] == null ) {
					continue;
				}

				if ( argFailedMsgs[i].actionName == "wave" ) {
					continue;
				}

				ignoreWave = true;
				break;
			}
			if ( ignoreWave == false ) {
				return;
			}
			
			SetTitle("서버 연결 실패");
			SetMessage("TXT_SERVER_CONNECTION_FAILED");

			Open();
		}

		/// <summary>
		/// Each guild failure handler maps its error enum to a message under a fixed title, and
		/// unknown values fall to the default text.
		/// </summary>
		void OnGuildCreateFailed(ERROR_GUILD_CREATE argError)
		{
			SetTitle("길드 생성 실패");

			switch(argError)
			{
				case ERROR_GUILD_CREATE.NOT_ENOUGH_WAVE:
					SetMessage("웨이브 진행도가 부족합니다.");
					break;

				case ERROR_GUILD_CREATE.NOT_ENOUGH_MONEY:
					SetMessage("길드 생성금이 부족합니다.");
					break;

				case ERROR_GUILD_CREATE.ALREADY_IN_GUILD:
					SetMessage("이미 길드 소속입니다.");
					break;

				case ERROR_GUILD_CREATE.INVALID_NAME:
					SetMessage("생성할 수 없는 길드명입니다.");
					break;

				default:
					SetMessage("길드 생성이 실패했습니다.");
					break;
			}

			Open();
		}

		/// <summary>
		/// argGuildID does not affect the message.
		/// </summary>
		void OnGuildInfoFailed(ERROR_GUILD_INFO argError, int argGuildID)
		{
			SetTitle("길드 정보 조회 실패");

			switch (argError)
			{
				case ERROR_GUILD_INFO.NOT_GUILD_MEMBER:
					SetMessage("길드 멤버가 아닙니다.");
					break;

				case ERROR_GUILD_INFO.NO_SUCH_GUILD:
					SetMessage("존재하지 않는 길드 입니다.");
					break;

				case ERROR_GUILD_INFO.NO_GUILD_MEMBER:
					SetMessage("소멸된 길드 입니다.");
					break;

				default:
					SetMessage("길드 조회가 실패했습니다.");
					break;
			}

			Open();
		}

		void OnGuildJoinFailed(ERROR_GUILD_JOIN argError)
		{
			SetTitle("길드 가입 실패");

			switch (argError)
			{
				case ERROR_GUILD_JOIN.NOT_ENOUGH_WAVE:
					SetMessage("웨이브 진행도가 부족합니다.");
					break;

				case ERROR_GUILD_JOIN.ALREADY_IN_GUILD:
					SetMessage("다른 길드에 이미 가입되어 있습니다.");
					break;

				case ERROR_GUILD_JOIN.NO_SUCH_GUILD:
					SetMessage("존재하지 않는 길드 입니다.");
					break;

				case ERROR_GUILD_JOIN.PASSWORD_NOT_MATCHED:
					SetMessage("가입 비밀번호가 틀렸습니다.");
					break;

				case ERROR_GUILD_JOIN.GUILD_MEMBER_FULL:
					SetMessage("길드에 멤버를 더 이상 받을 수 없습니다.");
					break;

				default:
					SetMessage("길드 가입이 실패했습니다.");
					break;
			}

			Open();
		}

		/// <summary>
		/// Both target errors share one message, since either way the target is outside the
		/// caller's guild.
		/// </summary>
		void OnGuildPromoteFailed(ERROR_GUILD_PROMOTE argError)
		{
			SetTitle("길드장 위임 실패");

			switch (argError)
			{
				case ERROR_GUILD_PROMOTE.NOT_GUILD_MEMBER:
					SetMessage("길드 멤버가 아닙니다.");
					break;

				case ERROR_GUILD_PROMOTE.TARGET_NOT_GUILD_MEMBER:
				case ERROR_GUILD_PROMOTE.TARGET_NOT_SAME_GUILD_MEMBER:
					SetMessage("대상은 길드 멤버가 아닙니다.");
					break;

				case ERROR_GUILD_PROMOTE.NO_SUCH_GUILD:
					SetMessage("존재하지 않는 길드 입니다.");
					break;

				case ERROR_GUILD_PROMOTE.NOT_GUILD_MASTER:
					SetMessage("길드 마스터가 아닙니다.");
					break;

				default:
					SetMessage("길드장 위임이 실패했습니다.");
					break;
			}

			Open();
		}

		void OnGuildExitFailed(ERROR_GUILD_EXIT argError)
		{
			SetTitle("길드 탈퇴 실패");

			switch (argError)
			{
				case ERROR_GUILD_EXIT.NOT_GUILD_MEMBER:
					SetMessage("길드 멤버가 아닙니다.");
					break;

				case ERROR_GUILD_EXIT.NO_SUCH_GUILD:
					SetMessage("존재하지 않는 길드 입니다.");
					break;

				// The guild master case uses a text key instead of an inline sentence.
				case ERROR_GUILD_EXIT.GUILD_MASTER_CANNOT_EXIT_GUILD:
					SetMessage("TXT_GUILD_MASTER_CANNOT_QUIT");
					break;

				default:
					SetMessage("길드 탈퇴가 실패했습니다.");
					break;
			}

			Open();
		}

		void OnGuildKickFailed(ERROR_GUILD_KICK argError)
		{
			SetTitle("길드원 추방 실패");

			switch (argError)
			{
				case ERROR_GUILD_KICK.NOT_GUILD_MEMBER:
					SetMessage("길드 멤버가 아닙니다.");
					break;

				case ERROR_GUILD_KICK.TARGET_NOT_GUILD_MEMBER:
				case ERROR_GUILD_KICK.TARGET_NOT_SAME_GUILD_MEMBER:
					SetMessage("대상은 길드 멤버가 아닙니다.");
					break;

				case ERROR_GUILD_KICK.NO_SUCH_GUILD:
					SetMessage("존재하지 않는 길드 입니다.");
					break;

				case ERROR_GUILD_KICK.NOT_GUILD_MASTER:
					SetMessage("길드 마스터가 아닙니다.");
					break;

				default:
					SetMessage("길드원 추방에 실패했습니다.");
					break;
			}

			Open();
		}

		void OnGuildChangInfoFailed(ERROR_GUILD_CHANGE_INFO argError)
		{
			SetTitle("길드 정보 변경 실패");

			switch (argError)
			{
				case ERROR_GUILD_CHANGE_INFO.NO_UPDATE:
					SetMessage("변경된 내역이 없습니다.");
					break;

				case ERROR_GUILD_CHANGE_INFO.NOT_GUILD_MEMBER:
					SetMessage("길드 멤버가 아닙니다.");
					break;

				case ERROR_GUILD_CHANGE_INFO.NO_SUCH_GUILD:
					SetMessage("존재하지 않는 길드 입니다.");
					break;

				case ERROR_GUILD_CHANGE_INFO.NOT_GUILD_MASTER:
					SetMessage("길드 마스터가 아닙니다.");
					break;

				default:
					SetMessage("길드 정보 변경에 실패했습니다.");
					break;
			}

			Open();
		}

		/// <summary>
		/// Subscribed to both the rank and the season rank failure events, so both share this
		/// title.
		/// </summary>
		void OnGuildRankFailed(ERROR_GUILD_RANK argError)
		{
			SetTitle("길드 순위 정보 실패");

			switch (argError) {
				case ERROR_GUILD_RANK.NOT_GUILD_MEMBER:
					SetMessage("길드 멤버가 아닙니다.");
					break;

				default:
					SetMessage("길드 순위 정보를 얻어올 수 없습니다.");
					break;
			}

			Open();
		}

		void OnExpiredServerTime()
		{
			SetTitle("서버 시간 동기화 실패");
			SetMessage("TXT_EXPIRED_SERVER_TIME");

			Open();
		}

		void OnWrongNickName()
		{
            SetTitle("잘못된 닉네임");
            SetMessage("닉네임은 한글자 이상이어야 합니다.");
            
            Open();
		}

		/// <summary>
		/// The title is set to string.Empty. This popup is closed again by OnAdsOpened when the SDK
		/// reports that the ad opened.
		/// </summary>
		void OnAdsRequest()
		{
			SetTitle(string.Empty);
			SetMessage("广告加载中……");

			Open();
		}

		/// <summary>
		/// argResult is not read; any ad-opened report closes whatever the popup is showing.
		/// </summary>
		void OnAdsOpened(string argResult)
		{
			Close();
		}

		#region MonoBehaviour

		/// <summary>
		/// Handlers sit on static events that outlive this object, so each Add in Start needs a
		/// matching Delete here. Without it, a destroyed dialog would still be called.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Handlers that are registered twice, such as OnShopBuySuccess, OnBlackListUser and
			// OnGuildRankFailed, must be removed from each of their events.
			NUserManager.onNotEnoughPlayerLevel.Delete(OnNotEnoughPlayerLevel);
			NUserManager.onNotEnoughStageProgress.Delete(OnNotEnoughStageProgress);
			NUserManager.onNotEnoughCurrency.Delete(OnNotEnoughCurrency);

			NSkillManager.onUserSkillReset.Delete(OnUserSkillReset);
			NSkillManager.onNoSkillPointToReset.Delete(OnNoSkillPointToReset);

			NHeroManager.onNotBuyUnit.Delete(OnNotBuyUnit);
			NHeroManager.onNotEnoughUnitLevel.Delete(OnNotEnoughUnitLevel);

			NShopManager.onBuySuccess.Delete(OnShopBuySuccess);
			NIapManager.onIapSuccess.Delete(OnShopBuySuccess);
			NIapManager.onWrongIap.Delete(OnBlackListUser);
			ShopRecord.onIsBuyLimit.Delete(OnShopRecordIsBuyLimit);
			ShopRecord.onIsExpired.Delete(OnShopRecordIsExpired);

			NItemManager.onNotEnoughEquipItemSpace.Delete(OnNotEnoughEquipItemSpace);
			NItemManager.onFailedEquipItem.Delete(OnFailedEquipItem);
			NItemManager.onItemMergeFailed.Delete(OnItemMergeFailed);

			NConquestManager.onStorageLevelUpFailed.Delete(OnStorageLevelUpFailed);

			NRaidManager.onNotOpenRaid.Delete(OnNotOpenRaid);


			UIButtonRV.onVideoUnavailable.Delete(OnRewardVideoUnavailable);

			FirebaseConfig.onInvalidClientVersion.Delete(OnInvalidClientVersion);
			FirebaseConfig.onBlackListUser.Delete(OnBlackListUser);
			FirebaseConfig.onInvalidBuild.Delete(OnInvalidBuild);
			NetworkStatus.onNetworkConnectionCheckingFailed.Delete(OnNetworkConnectionCheckFailed);

			NetworkManager.onNotLogIn.Delete(OnNotLogIn);
			NetworkManager.onError.Delete(OnErrorWebSocket);
			NetworkManager.onMessageFailed.Delete(OnErrorServerAction);
			NetworkManager.onConnectFailed.Delete(OnServerConnectionFailed);
			NetworkManager.onGuildCreateFailed.Delete(OnGuildCreateFailed);
			NetworkManager.onGuildInfoFailed.Delete(OnGuildInfoFailed);
			NetworkManager.onGuildJoinFailed.Delete(OnGuildJoinFailed);
			NetworkManager.onGuildPromoteFailed.Delete(OnGuildPromoteFailed);
			NetworkManager.onGuildExitFailed.Delete(OnGuildExitFailed);
			NetworkManager.onGuildKickFailed.Delete(OnGuildKickFailed);
			NetworkManager.onGuildChangeInfoFailed.Delete(OnGuildChangInfoFailed);
			NetworkManager.onGuildRankFailed.Delete(OnGuildRankFailed);
			NetworkManager.onGuildSeasonRankFailed.Delete(OnGuildRankFailed);

			TimeManager.onExpiredServerTime.Delete(OnExpiredServerTime);

			UIUserChangeInfo.onWrongNickName.Delete(OnWrongNickName);

			ObnenorSDKManager.onAdsRequest.Delete(OnAdsRequest);
			// This event uses C# event syntax, not the Add/Delete helpers, so it is removed with
			// -=.
			ObnenorSDKManager.onAdsOpened -= OnAdsOpened;
		}

		/// <summary>
		/// Registration happens in Start, so events raised before this object starts show no popup.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			/* Event Register*/
			NUserManager.onNotEnoughPlayerLevel.Add(OnNotEnoughPlayerLevel);
			NUserManager.onNotEnoughStageProgress.Add(OnNotEnoughStageProgress);
			NUserManager.onNotEnoughCurrency.Add(OnNotEnoughCurrency);

			NSkillManager.onUserSkillReset.Add(OnUserSkillReset);
			NSkillManager.onNoSkillPointToReset.Add(OnNoSkillPointToReset);

			NHeroManager.onNotBuyUnit.Add(OnNotBuyUnit);
			NHeroManager.onNotEnoughUnitLevel.Add(OnNotEnoughUnitLevel);

			NShopManager.onBuySuccess.Add(OnShopBuySuccess);
			NIapManager.onIapSuccess.Add(OnShopBuySuccess);
			NIapManager.onWrongIap.Add(OnBlackListUser);
			ShopRecord.onIsBuyLimit.Add(OnShopRecordIsBuyLimit);
			ShopRecord.onIsExpired.Add(OnShopRecordIsExpired);

			NItemManager.onNotEnoughEquipItemSpace.Add(OnNotEnoughEquipItemSpace);
			NItemManager.onFailedEquipItem.Add(OnFailedEquipItem);
			NItemManager.onItemMergeFailed.Add(OnItemMergeFailed);

			NConquestManager.onStorageLevelUpFailed.Add(OnStorageLevelUpFailed);

			NRaidManager.onNotOpenRaid.Add(OnNotOpenRaid);


			UIButtonRV.onVideoUnavailable.Add(OnRewardVideoUnavailable);

			FirebaseConfig.onInvalidClientVersion.Add(OnInvalidClientVersion);
			FirebaseConfig.onBlackListUser.Add(OnBlackListUser);
			FirebaseConfig.onInvalidBuild.Add(OnInvalidBuild);
			NetworkStatus.onNetworkConnectionCheckingFailed.Add(OnNetworkConnectionCheckFailed);

			NetworkManager.onNotLogIn.Add(OnNotLogIn);
			NetworkManager.onError.Add(OnErrorWebSocket);
			NetworkManager.onMessageFailed.Add(OnErrorServerAction);
			NetworkManager.onConnectFailed.Add(OnServerConnectionFailed);
			NetworkManager.onGuildCreateFailed.Add(OnGuildCreateFailed);
			NetworkManager.onGuildInfoFailed.Add(OnGuildInfoFailed);
			NetworkManager.onGuildJoinFailed.Add(OnGuildJoinFailed);
			NetworkManager.onGuildPromoteFailed.Add(OnGuildPromoteFailed);
			NetworkManager.onGuildExitFailed.Add(OnGuildExitFailed);
			NetworkManager.onGuildKickFailed.Add(OnGuildKickFailed);
			NetworkManager.onGuildChangeInfoFailed.Add(OnGuildChangInfoFailed);
			NetworkManager.onGuildRankFailed.Add(OnGuildRankFailed);
			NetworkManager.onGuildSeasonRankFailed.Add(OnGuildRankFailed);

			TimeManager.onExpiredServerTime.Add(OnExpiredServerTime);

            UIUserChangeInfo.onWrongNickName.Add(OnWrongNickName);

            ObnenorSDKManager.onAdsRequest.Add(OnAdsRequest);
			// Pairs with the -= in OnDestroy; the ad request and ad opened events must be
			// registered together so an ad popup can close.
			ObnenorSDKManager.onAdsOpened += OnAdsOpened;
		}

		#endregion
	}
}
