using System;
using System.Reflection;
using FenbeTia;
using ObvaTro;
using ObvaTro.CloudOnce;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Host.Scenes;

namespace Tests
{
	/// <summary>The library's clock, network watch and popups, driven by the stand-in's frame loop.</summary>
	public class EngineTests
	{
		/// <summary>TimeManager keeps its clock in statics; a test that runs one puts them back.</summary>
		static void ResetClock()
		{
			while (TimeManager.isGamePaused) TimeManager.ResumeGame();
			TimeManager.TimeStop(false);
			TimeManager.SetTimeBaseScale(1f);
			TimeManager.SetTimeScale(1f);
			foreach (string name in new[] { "s_bFetchedFinished", "s_bSyncedServerTime", "s_bExpiredServerTime" })
				typeof(TimeManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		}

		static Button AddButton(Component parent, string name, UnityEngine.Events.UnityAction onClick)
		{
			var button = new GameObject(name).AddComponent<Button>();
			button.transform.SetParent(parent.transform, false);
			button.onClick.AddListener(onClick);
			return button;
		}

		[Fact]
		public void TimeManager_WithoutTimeServer_RunsOnDeviceClock_AndTimedRewardsExpireUntilAFetchWithinADay()
		{
			TestGame.Fresh();
			ResetClock();
			try
			{
				float focused = TimeManager.focusedTime;
				new GameObject("TimeManager").AddComponent<TimeManager>();
				StandIn.RunFrames(10);

				// Both fixed time URLs fail here: the fetch coroutine ends on the device clock and focus time starts counting.
				Assert.False(TimeManager.isSyncedServerTime);
				Assert.InRange((TimeManager.Now - DateTime.UtcNow).TotalSeconds, -5, 5);
				Assert.True(TimeManager.focusedTime > focused);
				// Never fetched: attendance, castle pass, dungeons and the speed ticket are refused.
				Assert.True(TimeManager.isExpiredServerTime);

				// A server time fetched an hour ago on this device is still good.
				EncryptPrefs.SetLong("PREFS_LAST_FETCHED_SERVER_TIME", DateTime.UtcNow.AddHours(-1).Ticks);
				StandIn.RunFrame();
				Assert.False(TimeManager.isExpiredServerTime);
			}
			finally { StandIn.Reset(); ResetClock(); }
		}

		[Fact]
		public void LobbyGold_CountsUpToTheNewGoldOverItsDuration_TintedWhileCounting()
		{
			TestGame.Fresh();
			ResetClock();
			try
			{
				NUserManager.userGold.Value = 1000;
				var go = new GameObject("UserGold");
				go.SetActive(false);
				var gold = go.AddComponent<UIUserGold>();
				var text = new GameObject("Amount").AddComponent<Text>();
				text.transform.SetParent(go.transform, false);
				text.color = Color.white;
				var slider = text.gameObject.AddComponent<UITextSliderMoney>();
				Set(gold, "m_uiSlider", slider);
				go.SetActive(true);
				StandIn.RunFrame();
				Assert.Equal(1000d.ToStringWithComma(), text.text);

				NUserManager.AddMoney(CURRENCY.GOLD, 500);
				StandIn.RunFrames(15);   // half of its one second
				Assert.InRange(slider.curValue, 1001d, 1499d);
				Assert.Equal(Color.green, text.color);
				StandIn.RunFrames(30);
				Assert.Equal(1500d.ToStringWithComma(), text.text);
				Assert.Equal(Color.white, text.color);
			}
			finally { StandIn.Reset(); ResetClock(); }
		}

		[Fact]
		public void NetworkStatus_SeesTheNetworkGoAndComeBackWithinItsInterval_EvenWhilePaused()
		{
			TestGame.Fresh();
			ResetClock();
			try
			{
				new GameObject("NetworkStatus").AddComponent<NetworkStatus>();
				StandIn.RunFrame();
				Assert.True(NetworkStatus.CheckNetworkConnection());

				int failed = 0;
				EventEx.On onFailed = () => failed++;
				NetworkStatus.onNetworkConnectionCheckingFailed.Add(onFailed);
				TimeManager.PauseGame();
				Application.internetReachability = NetworkReachability.NotReachable;
				StandIn.RunFrames(20);   // 0.67 s of real time, past the 0.5 s interval
				Assert.False(NetworkStatus.CheckNetworkConnection(true));
				Assert.Equal(1, failed);
				NetworkStatus.onNetworkConnectionCheckingFailed.Delete(onFailed);

				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				StandIn.RunFrames(20);
				Assert.True(NetworkStatus.CheckNetworkConnection());
			}
			finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; StandIn.Reset(); ResetClock(); }
		}

		[Fact]
		public void DialogYesNo_OpensOnRefusedPurchaseAndCloudBackup_PausesWhileOpen_ButtonsAndBackKeyReachHandlers()
		{
			TestGame.Fresh();
			ResetClock();
			try
			{
				TimeManager.SetTimeScale(2f);   // battle speed x2
				var go = new GameObject("DialogYesNo");
				go.SetActive(false);
				var dialog = go.AddComponent<UIDialogYesNo>();
				var title = new GameObject("Title").AddComponent<Text>();
				title.transform.SetParent(go.transform, false);
				Set(dialog, "m_txtTitle", title);
				Set(dialog, "m_bPauseOnOpen", true);
				Button yes = AddButton(dialog, "Yes", dialog.OnClickYes);
				Button no = AddButton(dialog, "No", dialog.OnClickNo);
				go.SetActive(true);
				StandIn.RunFrame();
				Assert.False(dialog.isOpend);   // Start hides it

				// Not enough gold for a purchase: the dialog offers the shop and the game stops.
				NUserManager.userGold.Value = 0;
				Assert.False(NUserManager.HasEnoughMoney(CURRENCY.GOLD, 500, true));
				Assert.True(dialog.isOpend);
				StandIn.RunFrame();   // the title's localiser starts
				Assert.Equal("[골드] 부족", title.text);
				Assert.Equal(0f, Time.timeScale);
				// The back key closes it without going to the shop, and the speed comes back.
				Assert.True(UIFocusObject.ProcessEscapeObjects());
				Assert.False(dialog.isOpend);
				Assert.Equal(2f, Time.timeScale);

				// Backup from the options: Yes asks to sign in first (the cloud is off), No closes.
				CloudManager.AskSaveCloud();
				Assert.Equal(CloudManager.CLOUD_BACKUP_TITLE, title.text);
				yes.OnPointerClick(null);
				Assert.True(dialog.isOpend);
				Assert.Equal(CloudManager.CLOUD_NOT_SIGNED_IN_TITLE, title.text);
				Assert.True(TimeManager.isGamePaused);
				no.OnPointerClick(null);
				Assert.False(dialog.isOpend);
				Assert.False(TimeManager.isGamePaused);
				Assert.Equal(2f, Time.timeScale);

				// Opened again during a delayed close, it ends the old opening and keeps the new close handler for its own close.
				Set(dialog, "m_fCloseDelay", 1f);
				int first = 0, second = 0;
				dialog.Open(() => first++);
				dialog.ReqClose();
				dialog.Open(() => second++);
				Assert.Equal(new[] { 1, 0 }, new[] { first, second });
				dialog.Close();
				Assert.Equal(new[] { 1, 1 }, new[] { first, second });
			}
			finally { StandIn.Reset(); ResetClock(); }
		}
	}
}
