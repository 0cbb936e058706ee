/*
 * Runs one yes/no confirmation dialog for several game events: currency shortfalls, cloud data
 * restore, class reset, unit card upgrade, guild exit, kick and promotion, and skill reset. Each
 * prompt fills the title and message, stores the Yes callback with SetAction, then opens the
 * popup. Event prompts are subscribed in Start and removed in OnDestroy. The static guild and
 * skill entry points reach the live dialog through s_instance, and without one they send their
 * request at once with no confirmation.
 */
using ObvaTro;
using ObvaTro.CloudOnce;

using DG.Tweening;


using System.Collections.Generic;


using UnityEngine;

using UnityEngine.UI;


namespace FenbeTia
{
	public class UIDialogYesNo : UIPopupYesNo
	{
        /// <summary>
        /// The title and message setters do nothing when their text component is unassigned; the
        /// two-argument forms pass a value together with a format to the localized text.
        /// </summary>
        private void SetTitle(string argText)
		{
			if (m_txtTitle == null)
			{
				return;
			}

			m_txtTitle.SetLocalizedText(argText);
		}


		private void SetTitle(string argText, string argFormat)
		{
			if (m_txtTitle == null)
			{
				return;
			}

			m_txtTitle.SetLocalizedTextFormat(argText, argFormat);
		}


		private void SetMessage(string argText)
		{
			if (m_txtMessage == null)
			{
				return;
			}

			m_txtMessage.SetLocalizedText(argText);
		}


		private void SetMessage(string argText, string argFormat)
		{
			if (m_txtMessage == null)
			{
				return;
			}

			m_txtMessage.SetLocalizedTextFormat(argText, argFormat);
		}


		/// <summary>
		/// Overwrites the stored Yes callback, so every prompt must call this before Open or the
		/// previous prompt's action would run.
		/// </summary>
		private void SetAction(ObvaTro.EventEx.On argAction)
		{
			m_onYes = argAction;
		}


		#region "재화 부족"

		/// <summary>
		/// Maps each supported currency to the shop tab that sells it, and unit cards to the gacha
		/// tab. Any other currency returns before the dialog is touched, so no prompt appears.
		/// </summary>
		private void OnNotEnoughCurrency(CURRENCY argCurrency, double argRequired)
		{
			ObvaTro.EventEx.On onYes = null;
			if (argCurrency == CURRENCY.GOLD)
			{
				onYes = () =>
					{
						UIPopupGlobal<UIShop, SHOP_TAB>.RequestOpen(SHOP_TAB.GOLD);
					};
			}
			else if (argCurrency == CURRENCY.MEDAL)
			{
				onYes = () =>
					{
						UIPopupGlobal<UIShop, SHOP_TAB>.RequestOpen(SHOP_TAB.MEDAL);
					};
			}
			else if (argCurrency == CURRENCY.ITEM_CHEST)
			{
				onYes = () =>
					{
						UIPopupGlobal<UIShop, SHOP_TAB>.RequestOpen(SHOP_TAB.ITEM_CHEST);
					};
			}
			else if (argCurrency == CURRENCY.RAID_KEY)
			{
				onYes = () =>
					{
						UIPopupGlobal<UIShop, SHOP_TAB>.RequestOpen(SHOP_TAB.RAID_KEY);
					};
			}
			else if (argCurrency == CURRENCY.GEM)
			{
				onYes = () =>
					{
						UIPopupGlobal<UIShop, SHOP_TAB>.RequestOpen(SHOP_TAB.GEM);
					};
			}
			else if (argCurrency == CURRENCY.UNIT_CARD)
			{
				onYes = () =>
					{
						UIPopupGlobal<UIShop, SHOP_TAB>.RequestOpen(SHOP_TAB.GACHA);
					};
			}
			else
			{
				return;
			}

			// The currency's display name fills both the title format and the shop guidance
			// message.
			string strCurrencyName = argCurrency.GetName();

			SetTitle(strCurrencyName, "[{0}] 부족");
			SetMessage(strCurrencyName, "TXT_NOT_ENOUGH_MONEY_SHOP_GUIDE");
			SetAction(onYes);

			Open();
		}

		#endregion // "재화 부족"

		#region "클라우드 백업 실패"

		private void OnAlertClientReset(int argClientWave, int argServerWave, ObvaTro.EventEx.On argOnCancel)
		{
			SetTitle("플레이 데이터 복구");

			// The localized text takes the local wave as {0} and the server wave as {1}; client 12
			// and server 30 fill those slots in that order.
			string strMessage = string.Format(StringLocalizer.GetLocalizedString("TXT_SUGGEST_RESTORE_CLOUD_DATA"), argClientWave, argServerWave);
			SetMessage(strMessage);
			// Yes loads the cloud save, and argOnCancel goes to Open rather than becoming the Yes
			// action.
			SetAction(CloudManager.LoadCloudOnce);
			Open(argOnCancel);
		}

		#endregion // "클라우드 백업 실패"

		#region "전직 초기화"

		private void OnUnitClassInit(int argGroupID)
		{
			SetTitle("전직 초기화");
			SetMessage("정말로 전직을 초기화 하시겠습니까?");
			SetAction(() =>
				{
					NHeroManager.ReqClassInitUserUnit(argGroupID);
				});
			Open();
		}

		#endregion // "전직 초기화"

		#region "게임 종료"

		/// <summary>
		/// Registered for escape input in Start; it hands the request to the SDK exit call.
		/// </summary>
		private void OnExitApplication()
		{
			if (Syleto.Obnenor.ObnenorSDKManager.Exit() == true)
			{
				return;
			}
		}


		private void ExitApplication()
		{
			Application.Quit();
		}

		#endregion // "게임 종료"

		#region "유닛 카드 강화"

		/// <summary>
		/// Checks run in order and each returns early. The card must exist in the table, and the
		/// user must own it, otherwise a unit-card shortfall of 0 is raised, which reaches
		/// OnNotEnoughCurrency. Its level must also be below maxLevel.
		/// </summary>
		private void OnAskCardUpgrade(int argCardID)
		{
			NArtifact settData = NArtifact.GetTableData(argCardID);
			if (settData == null)
			{
				return;
			}

			UserUnitCard userItem = NSkillManager.GetUserUnitCards(argCardID, false);
			if (userItem == null)
			{
				NUserManager.onNotEnoughCurrency.Call(CURRENCY.UNIT_CARD, 0d);
				return;
			}

			int nCurrentLevel = userItem.level;
			if (nCurrentLevel >= settData.maxLevel)
			{
				return;
			}

			int nRequiredCard = 0;
			// Prices are those of the next level. Unit cards are compared with the owned amount,
			// and a shortfall raises the currency event with the required count. Other currencies
			// go through HasEnoughMoney and return quietly when it reports false.
			List<CurrencyAmount> list = settData.GetUpgradePrices(nCurrentLevel + 1);
			foreach (CurrencyAmount price in list)
			{
				if (price.type == CURRENCY.UNIT_CARD)
				{
					nRequiredCard = (int)price.amount;
					if (userItem.amount < (double)nRequiredCard)
					{
						NUserManager.onNotEnoughCurrency.Call(CURRENCY.UNIT_CARD, nRequiredCard);
						return;
					}
				}
				else if (NUserManager.HasEnoughMoney(price, true) == false)
				{
					return;
				}
			};

			SetTitle("유닛 카드 강화");

			string description = string.Empty;
			if (settData.optionList != null && settData.optionList.Count > 0)
			{
				List<float> listStatValues = new List<float>();

				// Each option adds its stat at the current level and then at the next. One option
				// gives [now, next], two give [now1, next1, now2, next2], and only the first four
				// values reach the format. With no options the description stays empty.
				for (int i = 0, length = settData.optionList.Count; i < length; ++i)
				{
					listStatValues.Add(settData.optionList[i].GetStat(userItem.level));
					listStatValues.Add(settData.optionList[i].GetStat(userItem.level + 1));
				}

				if (listStatValues.Count >= 4)
				{
					description = string.Format(StringLocalizer.GetLocalizedString(settData.desc), listStatValues[0], listStatValues[1], listStatValues[2], listStatValues[3]);
				}
				else if (listStatValues.Count >= 3)
				{
					description = string.Format(StringLocalizer.GetLocalizedString(settData.desc), listStatValues[0], listStatValues[1], listStatValues[2]);
				}
				else if (listStatValues.Count >= 2)
				{
					description = string.Format(StringLocalizer.GetLocalizedString(settData.desc), listStatValues[0], listStatValues[1]);
				}
				else if (listStatValues.Count >= 1)
				{
					description = string.Format(StringLocalizer.GetLocalizedString(settData.desc), listStatValues[0]);
				}
				else
				{
					description = StringLocalizer.GetLocalizedString(settData.desc);
				}
			}

			SetMessage(description);
			SetAction(() =>
				{
					NSkillManager.ReqUpgradeUnitCard(argCardID);
				});
			Open();
		}

		#endregion // "유닛 카드 강화"

		#region "길드 탈퇴"
		/// <summary>
		/// Set in Awake and cleared in OnDestroy only while it still points at this dialog, so
		/// destroying an older dialog does not wipe a newer one.
		/// </summary>
		private static UIDialogYesNo s_instance = null;
		/// <summary>
		/// A guild master may leave only when alone. With more than one member the exit fails with
		/// an error, and with one member or no member list the master warning replaces the normal
		/// prompt. For example, a master with 3 members fails, while a master with 1 member gets
		/// the warning.
		/// </summary>
		public static void AskGuildExit(RecvGuildInfo argGuildInfo)
		{
			bool bAutoDelegate = false;

			if (argGuildInfo != null && argGuildInfo.masterUserID == NetworkManager.cloudID)
			{
				if (argGuildInfo.guildMembers != null && argGuildInfo.guildMembers.Length > 1)
				{
					NetworkManager.onGuildExitFailed.Call(ERROR_GUILD_EXIT.GUILD_MASTER_CANNOT_EXIT_GUILD);
					return;
                }

				bAutoDelegate = true;
			}

            
            if (s_instance == null)
			{
				NetworkManager.ReqGuildExit();
                return;
			}

			if (bAutoDelegate == true)
			{
				s_instance.OnAskGuildMasterExit();
			}
			else
			{
				s_instance.OnAskGuildExit();
			}

        }

		void OnAskGuildExit()
		{
			SetTitle("길드 탈퇴");
			SetMessage("정말로 길드를 탈퇴 하시겠습니까?");
			SetAction(NetworkManager.ReqGuildExit);
			Open();
		}

		void OnAskGuildMasterExit()
		{
			SetTitle("길드 탈퇴");
			SetMessage("TXT_GUILD_MASTER_QUIT_WARNING");
			SetAction(NetworkManager.ReqGuildExit);
			Open();
		}
		#endregion // "길드 탈퇴"

		#region "길드원 추방"
		/// <summary>
		/// With no dialog instance the kick is sent immediately; AskGuildPromote behaves the same
		/// way.
		/// </summary>
		public static void AskGuildKick(string argTargetUserID)
		{
			if (s_instance == null)
			{
				NetworkManager.ReqGuildKick(argTargetUserID);
				return;
			}

			s_instance.OnAskGuildKick(argTargetUserID);
		}

		void OnAskGuildKick(string argTargetUserID)
		{
			SetTitle("길드원 추방");
			SetMessage("정말로 길드원을 추방 하시겠습니까?");
			SetAction(() =>
				{
					NetworkManager.ReqGuildKick(argTargetUserID);
				});
			Open();
		}
		#endregion // "길드원 추방"

		#region "길드장 위임"
		public static void AskGuildPromote(string argTargetUserID)
		{
			if (s_instance == null)
			{
				NetworkManager.ReqGuildPromote(argTargetUserID);
				return;
			}

			s_instance.OnAskGuildPromote(argTargetUserID);
		}

		void OnAskGuildPromote(string argTargetUserID)
		{
			SetTitle("길드장 위임");
			SetMessage("정말로 길드장을 위임 하시겠습니까?");
			SetAction(() =>
				{
					NetworkManager.ReqGuildPromote(argTargetUserID);
				});
			Open();
		}
		#endregion // "길드장 위임"

		#region "특성 초기화"
		/// <summary>
		/// Without a dialog the reset is requested directly. With one, it asks only when
		/// totalUsedSP is above zero and otherwise raises the no-points event.
		/// </summary>
		public static void AskResetSkill()
		{
			if (s_instance == null)
			{
				NSkillManager.ReqResetUserSkill();
				return;
			}

			if (NSkillManager.totalUsedSP > 0)
			{
				s_instance.OnAskResetSkill();
			}
			else
			{
				NSkillManager.onNoSkillPointToReset.Call();
			}
		}

		void OnAskResetSkill()
		{
			SetTitle("특성 초기화");
			SetMessage("정말로 특성을 초기화 하시겠습니까?");
			SetAction(() =>
				{
					NSkillManager.ReqResetUserSkill();
				});
			Open();
		}
		#endregion // "특성 초기화"

		/// <summary>
		/// Clears the static instance and removes each subscription made in Start.
		/// </summary>
		protected override void OnDestroy()
		{
			if (s_instance == this)
			{
				s_instance = null;
			}

			base.OnDestroy();
			NUserManager.onNotEnoughCurrency.Delete(OnNotEnoughCurrency);
			NetworkManager.onAlertClientReset.Delete(OnAlertClientReset);

			UIUnitDetailClass.onReqClassInit.Delete(OnUnitClassInit);
			UIUnitDetail.onAskCardLevelUp.Delete(OnAskCardUpgrade);

			UIEventManager.onInputEscape.Delete(OnExitApplication);

		}


		/// <summary>
		/// Sets the static instance before base.Awake, so static prompts find this dialog even
		/// before Start subscribes.
		/// </summary>
		protected override void Awake()
		{
			s_instance = this;
			base.Awake();
		}


		// Use this for initialization
		protected override void Start()
		{
			base.Start();
			NUserManager.onNotEnoughCurrency.Add(OnNotEnoughCurrency);
			NetworkManager.onAlertClientReset.Add(OnAlertClientReset);

			UIUnitDetailClass.onReqClassInit.Add(OnUnitClassInit);
			UIUnitDetail.onAskCardLevelUp.Add(OnAskCardUpgrade);

			UIEventManager.onInputEscape.Add(OnExitApplication);
		}
	}
}
