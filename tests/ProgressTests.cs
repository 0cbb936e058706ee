using System;
using System.IO;
using System.Reflection;
using FenbeTia;
using Newtonsoft.Json.Linq;
using ObvaTro;
using ObvaTro.ADX;
using ObvaTro.CloudOnce;
using Syleto.Obnenor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Player level, attendance, castle pass, tutorial, options, auto-play/speed/screen saver, gold ad bonus, notice page
	/// and the update dialog: each through the first commit's handler on a new account, checked in the saved prefs.
	/// StageTable is encrypted and not shipped, so a stage here is a plain NORMAL stage row (Stage below).
	/// </summary>
	public class ProgressTests
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		sealed class Stage : IStageData
		{
			public STAGE_TYPE type => STAGE_TYPE.NORMAL;
			public int spawnMaxCount => 0;
			public int[] spawnRepeat_StartArray => new int[0];
			public float spawnInterval => 1f;
			public string[] spawnNames => new string[0];
			public string[] spawnBossNames => new string[0];
		}

		/// <summary>The day the time server (the server stand-in) answers, so the castle pass season is one the table holds.</summary>
		static readonly DateTime Today = new DateTime(2027, 3, 10, 12, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// A new install: SDK sign-in and load, then the managers as the scenes hold them. TimeManager fetches the time
		/// from the server stand-in, or with timeServer false from the game's own address, which is unreachable here.
		/// </summary>
		static void NewAccount(bool timeServer = true)
		{
			TestGame.Fresh();
			ObnenorSDKManager.LogIn();
			// the statics read below, as a new process has them
			Set(typeof(NUserManager), "s_userLevelData", null);
			Set(typeof(NUserManager), "s_iExitCount", 0);
			Set(typeof(MissionManager), "s_datePassEnd", DateTime.MinValue);
			Set(typeof(TimeManager), "s_dateLastFetched", new PrefsDateTime("PREFS_LAST_FETCHED_SERVER_TIME", DateTime.MinValue));
			NUserManager.playerLevel.Value = 0;
			NUserManager.isAutoPlay.Value = false;
			NUserManager.isScreenSave.Value = false;
			Set(typeof(NGameController), "s_eGameState", GameState.BattleReady);
			TimeManager.SetTimeBaseScale(1f);
			string url = Environment.GetEnvironmentVariable("FENBETIA_TIME_URL");
			using (var server = new GameServer.GameServerStandIn(0) { Clock = () => Today })
			{
				if (timeServer)
				{
					server.Start();
					Environment.SetEnvironmentVariable("FENBETIA_TIME_URL", "http://127.0.0.1:" + server.Port + "/getTime");
				}
				try
				{
					new GameObject("TimeManager").AddComponent<TimeManager>();
					new GameObject("UserManager").AddComponent<NUserManager>();
					new GameObject("AttendanceManager").AddComponent<AttendanceManager>();
					new GameObject("MissionManager").AddComponent<MissionManager>();
					Ui<UIDialogOk>();
					StandIn.RunFrames(5);                // the time fetch ends within a few frames
				}
				finally { Environment.SetEnvironmentVariable("FENBETIA_TIME_URL", url); }
			}
			Assert.True(NUserManager.isInitialized.value);
			Assert.Equal(!timeServer, TimeManager.isExpiredServerTime);
		}

		/// <summary>A component as a scene holds it: a popup gets its root; fields are set before Awake.</summary>
		static T Ui<T>(params object[] fields) where T : Component
		{
			var go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			T ui = go.AddComponent<T>();
			if (ui is UIPopupBase) Set(ui, "m_objRoot", Child(go, "root"));
			for (int i = 0; i < fields.Length; i += 2) Set(ui, (string)fields[i], fields[i + 1]);
			go.SetActive(true);
			StandIn.RunFrame();
			return ui;
		}

		static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform);
			return go;
		}

		static T Prefab<T>(Action<T> fill = null) where T : Component
		{
			string path = "prefabs/test/" + typeof(T).Name;
			StandIn.RegisterPrefab(path, () => { var go = new GameObject(typeof(T).Name, typeof(RectTransform)); T c = go.AddComponent<T>(); fill?.Invoke(c); return go; });
			return Resources.Load<GameObject>(path).GetComponent<T>();
		}

		static void Set(object target, string field, object value)
		{
			Type type = target as Type ?? target.GetType();
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, Any | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(f.IsStatic ? null : target, value); return; }
			}
			throw new MissingFieldException(type.Name, field);
		}

		static JObject Saved()
		{
			PlayerPrefs.Save();
			return JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
		}

		static void PlayStage()
		{
			NGameController.StartStage(new Stage(), (int)NUserManager.currentStage);
			NGameController.ReqStageClear();
			NGameController.ReqExitStage();
		}

		//============================================
		// player level
		//============================================
		[Fact]
		public void PlayerExp_LevelUp_PaysGemsAndSkillPoints()
		{
			NewAccount();
			Assert.Equal(1, (int)NUserManager.playerLevel);

			NUserManager.AddMoney(CURRENCY.PLAYER_EXP, 350, "test");   // past the totals of levels 1 and 2 (100, 300)

			JObject saved = Saved();
			Assert.Equal(3, (int)NUserManager.playerLevel);
			Assert.Equal(350L, (long)saved["CLOUD_PLAYER_EXP"]);
			Assert.Equal(2, (int)saved["CLOUD_USER_SKILL_POINT"]);      // 1 SP for each level from 2
			Assert.Equal(10, (int)saved["CLOUD_USER_GEM_CASH"]);        // only the reached level's gems
		}

		//============================================
		// beginner attendance
		//============================================
		static UIAttendanceBeginner Attendance()
		{
			return Ui<UIAttendanceBeginner>("m_itemMaker", Ui<UIAttendanceItemMaker>("m_prefabChild", Prefab<UIAttendanceItem>()),
				"m_objAvailable", new GameObject("available"), "m_objUnavailable", new GameObject("unavailable"));
		}

		[Fact]
		public void Attendance_OneClaimADay()
		{
			NewAccount();
			UIAttendanceBeginner popup = Attendance();

			UIAttendanceBeginner.RequestOpen();
			Assert.True(popup.isOpend);
			popup.OnClickAttend();                       // day 1: 2000 gold

			Assert.False(popup.isOpend);
			Assert.Equal(3000.0, (double)Saved()["CLOUD_USER_GOLD"]);
			Assert.Equal(1, (int)Saved()["CLOUD_LAST_ATTEND_DAY"]);

			UIAttendanceBeginner.RequestOpen();          // the same day: shown as taken, a click only closes
			Assert.True(popup.isOpend);
			popup.OnClickAttend();
			Assert.False(AttendanceManager.ReqAttendDayBeginner(2));
			Assert.Equal(3000.0, (double)Saved()["CLOUD_USER_GOLD"]);
			Assert.Equal(1, (int)Saved()["CLOUD_LAST_ATTEND_DAY"]);
		}

		//============================================
		// castle pass
		//============================================
		/// <summary>The castle pass popup; its list items come from the returned maker.</summary>
		static UICastlePassItemMaker CastlePass()
		{
			UICastlePassItem itemPrefab = Prefab<UICastlePassItem>(item =>
			{
				foreach (string track in new[] { "m_uiRewardFree", "m_uiRewardPass" })
				{
					FieldInfo f = typeof(UICastlePassItem).GetField(track, Any);
					object reward = f.GetValue(item);
					Set(reward, "m_uiReward", Child(item.gameObject, track).AddComponent<UIDialogRewardItem>());
					f.SetValue(item, reward);
				}
			});
			UICastlePassItemMaker maker = Ui<UICastlePassItemMaker>("m_prefabChild", itemPrefab);
			Ui<UICastlePass>("m_itemMaker", maker);
			return maker;
		}

		[Fact]
		public void CastlePass_FreeTrackClaims_PremiumLockedUntilBought()
		{
			NewAccount();
			UICastlePassItemMaker items = CastlePass();
			UICastlePass.RequestOpen();
			Assert.True(UICastlePass.GetPopup().isOpend);
			UICastlePassItem first = items.GetChild(0);  // mission 1: clear 3 waves, 3000 gold / 50 gems

			first.OnClickRewardFree();                   // not done yet (0 of 3 waves): refused
			Assert.Equal(1000.0, (double)Saved()["CLOUD_USER_GOLD"]);

			for (int i = 0; i < 3; i++) PlayStage();
			first.OnClickRewardFree();
			first.OnClickRewardFree();                   // once only
			first.OnClickRewardPass();                   // premium: product 99001100 not bought
			StandIn.RunFrame();

			JObject saved = Saved();
			Assert.Equal(4000.0, (double)saved["CLOUD_USER_GOLD"]);
			Assert.Null(saved["CLOUD_USER_GEM_CASH"]);                // no gems paid
			CastlePassSave pass = CloudData<CastlePassSave>.ToCloudValue((string)saved["CLOUD_CASTLE_PASS_SAVE"], null);
			Assert.Equal(1, pass.rewardedCountFree);
			Assert.Equal(0, pass.rewardedCountPass);
			Assert.False(pass.passEnabled);

			MissionManager.castlePassSave.SetEnablePass();   // what buying the product does (NShopManager.RewardProduct)
			first.OnClickRewardPass();
			Assert.Equal(50, (int)Saved()["CLOUD_USER_GEM_CASH"]);
		}

		[Fact]
		public void WithoutServerTime_AttendanceAndCastlePassStayClosed()
		{
			NewAccount(timeServer: false);
			UIAttendanceBeginner attendance = Attendance();
			CastlePass();

			UIAttendanceBeginner.RequestOpen();
			UICastlePass.RequestOpen();

			Assert.False(attendance.isOpend);
			Assert.False(UICastlePass.GetPopup().isOpend);
			Assert.True(UIDialogOk.GetPopup().isOpend);  // "server time sync failed"
			Assert.Equal(1000.0, (double)Saved()["CLOUD_USER_GOLD"]);
		}

		//============================================
		// tutorial
		//============================================
		[Fact]
		public void Tutorial_StartStep_AdvancesSavedStep()
		{
			NewAccount();
			EncryptPrefs.SetInt("PREFS_TUTORIAL_STEP", 0);
			UITutorialStepStart step = Ui<UITutorialStepStart>("m_szOpenStepName", "START");
			StandIn.RunFrame();
			Assert.True(step.isOpend);

			step.OnClickAction();
			StandIn.RunFrame();

			Assert.Equal("USE_HERO_SKILL", TutorialManager.currentStep);
			Assert.Equal(1, (int)Saved()["PREFS_TUTORIAL_STEP"]);
			Assert.True(step == null);                   // the step is done and destroyed
		}

		//============================================
		// options
		//============================================
		[Fact]
		public void Options_SavedInPrefs()
		{
			NewAccount();
			foreach (string name in new[] { "QUARTER", "TOP" })
				new GameObject("Camera" + name, typeof(Camera)).AddComponent<CameraInGame>().uiName = name;
			UIOptions options = Ui<UIOptions>("m_togFrame", new GameObject("frame").AddComponent<Michsky.UI.ModernUIPack.HorizontalSelector>());
			UIButtonCameraSet top = Ui<UIButtonCameraSet>("m_bChangeCamera", true, "m_szCamName", "TOP");

			bool sound = SoundObjectBase.IsOn(SoundObjectBase.TYPE.SOUNDS), music = SoundObjectBase.IsOn(SoundObjectBase.TYPE.MUSIC);
			bool shadow = UnitObjectManager.isUseShadow.Value, effects = NUserManager.optUseEffects.Value;
			NUserManager.selectedLobbyCamera.Value = "QUARTER";    // the prefs statics outlive a test
			FrameRateManager.currentFrameRate.Value = 30;

			options.OnClickSound();                      // each switch flips its setting
			options.OnClickMusic();
			options.OnClickShadow();
			options.OnClickEffect();
			options.OnClickFrameRateNext();
			top.OnClick();

			JObject saved = Saved();
			Assert.Equal(sound ? 0 : 1, (int)saved["SOUNDS"]);
			Assert.Equal(music ? 0 : 1, (int)saved["MUSIC"]);
			Assert.Equal(shadow ? 0 : 1, (int)saved["PREFS_USE_SHADOW"]);
			Assert.Equal(effects ? 0 : 1, (int)saved["PREFS_OPTION_USE_EFFECTS"]);
			Assert.Equal(40, FrameRateManager.currentFrameRate.Value);
			Assert.Equal("40", saved["PREFS_FRAME_RATE"].ToString());
			Assert.Equal("TOP", (string)saved["PREFS_LOBBY_CAMERA"]);
			Assert.Equal("TOP", NUserManager.selectedPlayCamera.Value);   // the default: nothing to save
		}

		//============================================
		// auto-play, battle speed, screen saver
		//============================================
		[Fact]
		public void AutoPlay_StartsWithTimeLeft_UsesItUp()
		{
			NewAccount();
			UIAutoPlay popup = Ui<UIAutoPlay>();
			UIButtonAutoPlay button = Ui<UIButtonAutoPlay>();

			button.OnClickAutoPlay();                    // no time: the shop would open instead
			Assert.False(popup.isOpend);

			NUserManager.AddMoney(CURRENCY.AUTO_PLAY, 1, "test");   // 1 minute, as attendance day 3 or the shop pays it
			button.OnClickAutoPlay();
			Assert.True(popup.isOpend);
			popup.OnClickStartAutoPlay();
			Assert.True((bool)NUserManager.isAutoPlay);

			StandIn.RunFrames(90);                       // 3 s
			Assert.InRange((float)Saved()["CLOUD_AUTO_PLAY_REMAIN_TIME"], 56f, 57.1f);
			StandIn.RunFrames(60 * 30);
			Assert.False((bool)NUserManager.isAutoPlay);
			Assert.Equal(0f, (float)Saved()["CLOUD_AUTO_PLAY_REMAIN_TIME"]);
		}

		[Fact]
		public void BattleSpeed_AndScreenSaver()
		{
			NewAccount();
			var x15 = Ui<UIButtonPlaySpeed>("m_iBattleSpeedIndex", 1);
			var x2 = Ui<UIButtonPlaySpeed>("m_iBattleSpeedIndex", 2);     // needs the speed ticket (shop)
			UIScreenSaver saver = Ui<UIScreenSaver>("m_sliderUnlock", new GameObject("unlock").AddComponent<Slider>());
			NUserManager.battleSpeed.Value = 0;          // the prefs statics outlive a test

			x15.OnClick();
			Assert.Equal(1.5f, Time.timeScale);
			Assert.Equal(1, (int)Saved()["PREFS_BATTLE_PLAY_SPEED"]);
			x2.OnClick();                                // no ticket: refused
			Assert.Equal(1.5f, Time.timeScale);
			Assert.Equal(1, (int)Saved()["PREFS_BATTLE_PLAY_SPEED"]);
			NUserManager.AddMoney(CURRENCY.SPEED_UP, 60, "test");   // a 60-minute ticket, as attendance day 6 pays it
			x2.OnClick();
			Assert.Equal(2f, Time.timeScale);
			Assert.Equal(2, (int)Saved()["PREFS_BATTLE_PLAY_SPEED"]);
			Assert.NotNull(Saved()["CLOUD_SPEED_SEASON_TICKET_END"]);

			FrameRateManager.currentFrameRate.Value = 60;
			Ui<UIButtonScreenSaver>().OnClickScreenSaver();
			Assert.True(saver.isOpend);
			Assert.Equal(10, Application.targetFrameRate);
			saver.OnSliderValue(1f);                     // slid to unlock
			Assert.False(saver.isOpend);
			Assert.Equal(60, Application.targetFrameRate);
		}

		[Fact]
		public void ScreenSaver_TurnsOnAfterIdleAutoPlay_ATouchRestartsTheIdleTime()
		{
			NewAccount();
			FrameRateManager.currentFrameRate.Value = 60;
			NUserManager.AddMoney(CURRENCY.AUTO_PLAY, 2, "test");
			NUserManager.StartAutoPlay();
			StandIn.RunFrames(20 * 30);                  // 20 s idle
			Input.SetTouches(new Touch());
			StandIn.RunFrame();
			Input.SetTouches();
			StandIn.RunFrames(15 * 30);                  // 35 s in all, 15 s since the touch
			Assert.False((bool)NUserManager.isScreenSave);
			Assert.Equal(60, Application.targetFrameRate);

			StandIn.RunFrames(16 * 30);                  // 31 s since the touch, past m_fEnterScreenSave (30 s)
			Assert.True((bool)NUserManager.isScreenSave);
			Assert.Equal(10, Application.targetFrameRate);
		}

		//============================================
		// gold ad bonus
		//============================================
		[Fact]
		public void GoldAdBonus_FifthExit_VideoPaysGold()
		{
			NewAccount();
			UIGoldWatchAd popup = Ui<UIGoldWatchAd>();
			var video = new GameObject("WatchAd").AddComponent<UIButtonRV>();
			var complete = new UnityEngine.Events.UnityEvent();
			complete.AddListener(popup.OnWatchAdComplete);
			Set(video, "m_eventOnRewardComplete", complete);   // wired in the popup's prefab
			PlayStage();
			PlayStage();                                 // stage 3; exits 1 and 2
			PlayStage();
			PlayStage();
			Assert.False(popup.isOpend);                 // 4 exits: no offer yet
			double gold = (double)Saved()["CLOUD_USER_GOLD"];

			PlayStage();
			Assert.True(popup.isOpend);
			video.OnClickOpenVideo();

			Assert.False(popup.isOpend);
			Assert.InRange((double)Saved()["CLOUD_USER_GOLD"] - gold, 500, 1000);
		}

		[Fact]
		public void RewardedVideo_ASecondWithinTheCooldownIsRefused_PlaysAfterIt()
		{
			NewAccount();
			UIPopupRvLimit limit = Ui<UIPopupRvLimit>();
			var video = new GameObject("WatchAd").AddComponent<UIButtonRV>();
			int rewards = 0, limitIndex = -1;
			video.Initialize(() => rewards++, "test");
			EventEx.On<int, float> onLimit = (index, end) => limitIndex = index;
			UIButtonRV.onLimitRewardedTime.Add(onLimit);
			try
			{
				video.OnClickOpenVideo();
				StandIn.RunFrames(30);                   // 1 s later
				video.OnClickOpenVideo();
				Assert.Equal(1, rewards);
				Assert.Equal(1, limitIndex);             // the 3 s cooldown after the first reward
				Assert.True(limit.isOpend);

				StandIn.RunFrames(60);                   // 3 s after the first reward
				video.OnClickOpenVideo();
				Assert.Equal(2, rewards);
			}
			finally { UIButtonRV.onLimitRewardedTime.Delete(onLimit); }
		}

		//============================================
		// notice page, update dialog
		//============================================
		[Fact]
		public void Notice_OpensTheNoticePageInTheWebView()
		{
			NewAccount();
			UINoticeWeb notice = Ui<UINoticeWeb>("m_margin", new RectOffset(), "m_referenceResolution", new Vector2(1080, 1920));
			UIOutGame lobby = Ui<UIOutGame>();

			lobby.OnClickNotice();

			Assert.True(notice.isOpend);
			WebViewObject web = UnityEngine.Object.FindObjectOfType<WebViewObject>();
			Assert.Equal(NConstant.GetNoticeURL(StringLocalizer.currentLanguage), web.Url);
			Assert.True(web.Visible);
			notice.Close();
			StandIn.RunFrame();
			Assert.True(UnityEngine.Object.FindObjectOfType<WebViewObject>() == null);
		}

		[Fact]
		public void UpdateDialog_OkQuitsTheGame()
		{
			NewAccount();
			FirebaseConfig.onInvalidClientVersion.Call();
			var dialog = (UIDialogOk)UIDialogOk.GetPopup();
			Assert.True(dialog.isOpend);

			dialog.Close();                              // OK: the store page, then quit

			Assert.Equal(0, StandIn.RunFrames(5));
		}
	}
}
