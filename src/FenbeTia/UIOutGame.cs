/*
 * A lobby screen that opens with home music when the game state becomes BattleReady or a stage is
 * exited. It closes silently with battle music when a battle starts or a map change begins. It
 * shows either the castle or the town objects, following the shared static currentLobbyMode. Its
 * buttons request the next wave or open the shop, options, mail, notice, ranking and damage meter
 * popups.
 */
using ObvaTro;

using ObvaTro.CloudOnce;

using static ObvaTro.EventEx;



using UnityEngine;


namespace FenbeTia
{
	public class UIOutGame : UIPopupBase
	{
        /// <summary>
        /// Static, so any code can change the lobby mode; this screen applies each change through
        /// the updater set in Start.
        /// </summary>
        public static ObvaTro.EventEx.Value<LOBBY_MODE> currentLobbyMode = new ObvaTro.EventEx.Value<LOBBY_MODE>();
		#region DesignTools
		[SerializeField]
		GameObject[] m_objCastle;

		[SerializeField]
		GameObject[] m_objTown;
		#endregion // DesignTools

		#region Methods
		public void OnClickStart()
		{
			DebugEmpty.Log("OnClickStart()");

			NGameController.ReqStartWave();
		}


		public void OnClickDamageMeter()
		{
			UIPopupGlobal<UIDamageMeter>.RequestOpen();
		}

		public void OnClickShop()
		{
			UIPopupGlobal<UIShop, SHOP_TAB>.RequestOpen(SHOP_TAB.PACKAGE);
		}

		public void OnClickOption()
		{
			UIPopupGlobal<UIOptions>.RequestOpen();
		}
		public void OnClickMail()
		{
			UIPopupGlobal<UIMailBox<UIMailItem>>.RequestOpen();
		}
		public void OnClickNotice()
		{
			UIPopupGlobal<UINoticeWeb, string>.RequestOpen(NConstant.GetNoticeURL(StringLocalizer.currentLanguage));
		}
		public void OnClickRanking()
		{
			UIPopupGlobal<UIRankList>.RequestOpen();
		}
		private void OnGameState(GameState argGameState)
		{
			if (argGameState == GameState.BattleStarted)
			{
				// The isOpend checks stop repeated state events from reopening or reclosing the
				// screen and requesting the music again.
				if (isOpend == true)
				{
					NSoundManager.ReqPlayMusic("BGM_Battle");
					CloseSilently();
				}
			}
			else if (argGameState == GameState.BattleReady)
			{
				if (isOpend == false)
				{
					NSoundManager.ReqPlayMusic("BGM_Home");
					Open();
				}
			}
		}

		private void OnMapChangeStarted(NMapType argMapType, float argDuration)
		{
			if (isOpend == true)
			{
				NSoundManager.ReqPlayMusic("BGM_Battle");
				CloseSilently();
			}
		}

		private void OnExitStage(IStageData argStage)
		{
			if (isOpend == false)
			{
				NSoundManager.ReqPlayMusic("BGM_Home");
				Open();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			NMapSettings.onMapChangeStarted.Delete(OnMapChangeStarted);
			NGameController.onGameState.Delete(OnGameState);
			NGameController.onExitStage.Delete(OnExitStage);

			currentLobbyMode.DelUpdater();
		}

		// Use this for initialization
		void Start()
		{
			// Starts closed, then applies the current game state at once, so the screen matches a
			// state that was set before it subscribed.
			CloseSilently();
			
			NMapSettings.onMapChangeStarted.Add(OnMapChangeStarted);

			OnGameState(NGameController.GameState);
			NGameController.onGameState.Add(OnGameState);
			NGameController.onExitStage.Add(OnExitStage);

			currentLobbyMode.SetUpdater(ApplyLobbyMode, true);
		}
		
		private void ApplyLobbyMode()
		{
			ApplyLobbyMode(currentLobbyMode.value);
		}

		private void ApplyLobbyMode(LOBBY_MODE argMode)
		{
			m_objCastle.SetActiveAll(argMode == LOBBY_MODE.CASTLE);

			m_objTown.SetActiveAll(argMode == LOBBY_MODE.TOWN);
		}

		#endregion // Methods
	}
}
