/*
 * Turns game events into analytics calls through FirebaseManager. Most static helpers send one
 * named event with one or more parameters. Stage start and stage clear also log a funnel step when
 * the stage number is one of the milestones mapped by TryGetFunnel. The static constructor
 * registers the FUNNEL steps with the funnel tracker before any helper can run. The singleton
 * instance subscribes coupon callbacks in Start, removes them in OnDestroy, and can send a GET
 * request to a leaderboard endpoint from a coroutine.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using ObvaTro;

namespace FenbeTia
{
	public class NLogManager : MonoSingleton<NLogManager>
	{
		#region Static
		/// <summary>
		/// These event and parameter strings are the names the analytics backend receives, so
		/// renaming one splits its data from earlier logs.
		/// </summary>
		private const string EVENT_CLIENT_VERSION_FAILED = "CLIENT_VERSION_FAILED";
		private const string EVENT_INVALID_BUILD = "INVALID_BUILD";
		private const string EVENT_STAGE_STARTED = "STAGE_STARTED";
		private const string EVENT_STAGE_CLEARED = "STAGE_CLEARED";
		private const string EVENT_MONEY_CHANGED = "MONEY_CHANGED";
		private const string EVENT_PLAYER_LEVELUP = "PLAYER_LEVELUP";
		private const string EVENT_CASTLE_LEVELUP = "CASTLE_LEVELUP";
		private const string EVENT_ARCHER_LEVELUP = "ARCHER_LEVELUP";
		private const string EVENT_UNIT_LEVELUP = "UNIT_LEVELUP";
		private const string EVENT_BUY_SHOP_PRODUCT = "BUY_SHOP_PRODUCT";
		private const string EVENT_BUY_IAP_PRODUCT = "BUY_IAP_PRODUCT";

		private const string PARAMETER_CLIENT_VERSION = "CLIENT_VERSION";
		private const string PARAMETER_STAGE_NO = "STAGE_NO";
		private const string PARAMETER_CURRENCY = "CURRENCY_TYPE";
		private const string PARAMETER_AMOUNT = "AMOUNT";
		private const string PARAMETER_LOG_MSG = "LOG_MESSAGE";
		private const string PARAMETER_ID = "ID";
		private const string PARAMETER_NAME = "NAME";
		private const string PARAMETER_PLAYER_LEVEL = "PLAYER_LEVEL";
		private const string PARAMETER_CASTLE_LEVEL = "CASTLE_LEVEL";
		private const string PARAMETER_ARCHER_LEVEL = "ARCHER_LEVEL";
		private const string PARAMETER_UNIT_LEVEL = "UNIT_LEVEL";

		/// <summary>
		/// LogHeroLevel appends the cloud ID and the level to this base as two more path segments.
		/// </summary>
		private const string DREAMLO_URL = "http://dreamlo.com/lb/YOUR_DREAMLO_PRIVATE_CODE/add/";

		private const string PARAMETER_IAP_TRANSACTION_ID = "IAP_TRANSACTION_ID";

		/// <summary>
		/// Used as the leading text of the string GetStoreName builds.
		/// </summary>
		private const string STORE_NAME = "결제파악불가";

		/// <summary>
		/// The static constructor runs once, before the first use of any static member, so funnel
		/// steps are registered before LogFunnel, LogStageStart or LogStageClear log one.
		/// </summary>
		static NLogManager()
        {
			FirebaseManager.Funnel.AddSteps(typeof(FUNNEL));
        }

        /// <summary>
        /// Maps milestone stage numbers to their FUNNEL start step and returns false for any other
        /// stage. For a clear, it uses the enum value right after the start step. For example,
        /// stage 15 cleared gives STAGE_15_START + 1, while stage 16 gives false.
        /// </summary>
        private static bool TryGetFunnel(int argStageNo, bool argClear, out FUNNEL argFunnel)
		{
			// An out parameter must be assigned on every path, including the false return, so it
			// is preset to TITLE_SCREEN.
			argFunnel = FUNNEL.TITLE_SCREEN;
			switch (argStageNo)
			{
				case 1:
					argFunnel = FUNNEL.STAGE_1_START;
					break;
				case 2:
					argFunnel = FUNNEL.STAGE_2_START;
					break;
				case 3:
					argFunnel = FUNNEL.STAGE_3_START;
					break;
				case 4:
					argFunnel = FUNNEL.STAGE_4_START;
					break;
				case 5:
					argFunnel = FUNNEL.STAGE_5_START;
					break;
				case 6:
					argFunnel = FUNNEL.STAGE_6_START;
					break;
				case 7:
					argFunnel = FUNNEL.STAGE_7_START;
					break;
				case 8:
					argFunnel = FUNNEL.STAGE_8_START;
					break;
				case 9:
					argFunnel = FUNNEL.STAGE_9_START;
					break;
				case 10:
					argFunnel = FUNNEL.STAGE_10_START;
					break;
				case 15:
					argFunnel = FUNNEL.STAGE_15_START;
					break;
				case 20:
					argFunnel = FUNNEL.STAGE_20_START;
					break;
				case 25:
					argFunnel = FUNNEL.STAGE_25_START;
					break;
				case 30:
					argFunnel = FUNNEL.STAGE_30_START;
					break;
				case 35:
					argFunnel = FUNNEL.STAGE_35_START;
					break;
				case 40:
					argFunnel = FUNNEL.STAGE_40_START;
					break;
				case 45:
					argFunnel = FUNNEL.STAGE_45_START;
					break;
				case 50:
					argFunnel = FUNNEL.STAGE_50_START;
					break;
				case 60:
					argFunnel = FUNNEL.STAGE_60_START;
					break;
				case 70:
					argFunnel = FUNNEL.STAGE_70_START;
					break;
				case 80:
					argFunnel = FUNNEL.STAGE_80_START;
					break;
				case 90:
					argFunnel = FUNNEL.STAGE_90_START;
					break;
				case 100:
					argFunnel = FUNNEL.STAGE_100_START;
					break;
				case 150:
					argFunnel = FUNNEL.STAGE_150_START;
					break;
				case 200:
					argFunnel = FUNNEL.STAGE_200_START;
					break;
				case 250:
					argFunnel = FUNNEL.STAGE_250_START;
					break;
				case 300:
					argFunnel = FUNNEL.STAGE_300_START;
					break;
				case 350:
					argFunnel = FUNNEL.STAGE_350_START;
					break;
				case 400:
					argFunnel = FUNNEL.STAGE_400_START;
					break;
				case 450:
					argFunnel = FUNNEL.STAGE_450_START;
					break;
				case 500:
					argFunnel = FUNNEL.STAGE_500_START;
					break;
				case 1000:
					argFunnel = FUNNEL.STAGE_1000_START;
					break;
				case 1500:
					argFunnel = FUNNEL.STAGE_1500_START;
					break;
				case 2000:
					argFunnel = FUNNEL.STAGE_2000_START;
					break;
				case 2500:
					argFunnel = FUNNEL.STAGE_2500_START;
					break;
				case 3000:
					argFunnel = FUNNEL.STAGE_3000_START;
					break;
				case 3500:
					argFunnel = FUNNEL.STAGE_3500_START;
					break;
				case 4000:
					argFunnel = FUNNEL.STAGE_4000_START;
					break;
				case 4500:
					argFunnel = FUNNEL.STAGE_4500_START;
					break;
				case 5000:
					argFunnel = FUNNEL.STAGE_5000_START;
					break;
				case 6000:
					argFunnel = FUNNEL.STAGE_6000_START;
					break;
				case 7000:
					argFunnel = FUNNEL.STAGE_7000_START;
					break;
				case 8000:
					argFunnel = FUNNEL.STAGE_8000_START;
					break;
				case 9000:
					argFunnel = FUNNEL.STAGE_9000_START;
					break;
				case 10000:
					argFunnel = FUNNEL.STAGE_10000_START;
					break;
				case 20000:
					argFunnel = FUNNEL.STAGE_20000_START;
					break;
				case 30000:
					argFunnel = FUNNEL.STAGE_30000_START;
					break;
				case 40000:
					argFunnel = FUNNEL.STAGE_40000_START;
					break;
				case 50000:
					argFunnel = FUNNEL.STAGE_50000_START;
					break;
				case 60000:
					argFunnel = FUNNEL.STAGE_60000_START;
					break;
				case 70000:
					argFunnel = FUNNEL.STAGE_70000_START;
					break;
				case 80000:
					argFunnel = FUNNEL.STAGE_80000_START;
					break;
				case 90000:
					argFunnel = FUNNEL.STAGE_90000_START;
					break;
				case 100000:
					argFunnel = FUNNEL.STAGE_100000_START;
					break;
				default:
					return false;
			}
			if (argClear)
			{
				// This depends on the FUNNEL layout: each *_START value must be immediately
				// followed by that stage's clear step, or clears are logged as the wrong step.
				argFunnel = (FUNNEL)((int)argFunnel + 1);
			}
			return true;
		}

		public static void LogFunnel(FUNNEL argFunnel)
		{
			FirebaseManager.Funnel.LogStep(argFunnel);
		}

		public static void LogClientVersionFailed(string szVersion)
		{
			FirebaseManager.Analytics.LogEvent(EVENT_CLIENT_VERSION_FAILED,
				PARAMETER_CLIENT_VERSION, szVersion);
		}

		/// <summary>
		/// Sends the version of the running build itself, unlike LogClientVersionFailed, which
		/// sends a caller-supplied version string.
		/// </summary>
		public static void LogInvaildBuild()
		{
			FirebaseManager.Analytics.LogEvent(EVENT_INVALID_BUILD,
				PARAMETER_CLIENT_VERSION, Application.version);
		}

		/// <summary>
		/// A funnel step is logged only for milestone stages, but the STAGE_STARTED event is sent
		/// for every stage number.
		/// </summary>
		public static void LogStageStart(int argStageNo)
		{
			FUNNEL funnel;
			if (TryGetFunnel(argStageNo, false, out funnel))
			{
				FirebaseManager.Funnel.LogStep(funnel);
			}
			FirebaseManager.Analytics.LogEvent(EVENT_STAGE_STARTED,
				PARAMETER_STAGE_NO, argStageNo);
		}

		/// <summary>
		/// Mirrors LogStageStart, passing true so TryGetFunnel returns the clear step that follows
		/// the stage's start step.
		/// </summary>
		public static void LogStageClear(int argStageNo)
		{
			//	Funnel
			FUNNEL funnel;
			if (TryGetFunnel(argStageNo, true, out funnel))
			{
				FirebaseManager.Funnel.LogStep(funnel);
			}

			FirebaseManager.Analytics.LogEvent(EVENT_STAGE_CLEARED,
				PARAMETER_STAGE_NO, argStageNo);
		}

		public static void LogStageFailed()
		{
		}

		/// <summary>
		/// The currency goes out as its integer enum value, so reading the logs needs the CURRENCY
		/// numbering. All three parameters travel in one event.
		/// </summary>
		public static void LogMoneyChanged(CURRENCY argCurrency, double argAmount, string argLog)
		{
			FirebaseManager.Parameter[] parameters = new FirebaseManager.Parameter[]
			{
				new FirebaseManager.Parameter(PARAMETER_CURRENCY, (int)argCurrency),
				new FirebaseManager.Parameter(PARAMETER_AMOUNT, argAmount),
				new FirebaseManager.Parameter(PARAMETER_LOG_MSG, argLog)
			};

			FirebaseManager.Analytics.LogEvent(EVENT_MONEY_CHANGED, parameters);
		}

		public static void LogPlayerLevelUp(int argLevel)
		{
			FirebaseManager.Analytics.LogEvent(EVENT_PLAYER_LEVELUP,
				PARAMETER_PLAYER_LEVEL, argLevel);
		}

		public static void LogCastleLevelUp(int argLevel)
		{
			FirebaseManager.Analytics.LogEvent(EVENT_CASTLE_LEVELUP,
				PARAMETER_CASTLE_LEVEL, argLevel);
		}

		public static void LogArcherLevelUp(int argLevel)
		{
			FirebaseManager.Analytics.LogEvent(EVENT_ARCHER_LEVELUP,
	PARAMETER_ARCHER_LEVEL, argLevel);
		}

		public static void LogUnitLevelUp(string argUnitName, int argLevel)
		{
			FirebaseManager.Analytics.LogEvent(EVENT_UNIT_LEVELUP,
	PARAMETER_UNIT_LEVEL, argLevel);
		}

		/// <summary>
		/// Null shop data logs nothing. This event carries the table Id, whereas the IAP event
		/// carries the store product ID.
		/// </summary>
		public static void LogBuyShopProduct(NShopData argShopData)
		{
			if (argShopData == null)
			{
				return;
			}

			FirebaseManager.Parameter[] parameters = new FirebaseManager.Parameter[]
			{
				new FirebaseManager.Parameter(PARAMETER_ID, argShopData.Id),
				new FirebaseManager.Parameter(PARAMETER_NAME, argShopData.productName)
			};

			FirebaseManager.Analytics.LogEvent(EVENT_BUY_SHOP_PRODUCT, parameters);
		}

		/// <summary>
		/// The instance's LogIapSuccess hook runs before the null check, so it is called even when
		/// argShopData is null. The analytics event itself is sent only for non-null data.
		/// </summary>
		public static void LogBuyIapProduct(NShopData argShopData, string argTransactionID, string argPrice)
		{
			//	구매 성공 로그
			if (MonoSingleton<NLogManager>.Instance != null)
				MonoSingleton<NLogManager>.Instance.LogIapSuccess(argShopData, argTransactionID, argPrice);

			if (argShopData == null)
			{
				return;
			}

			FirebaseManager.Parameter[] parameters = new FirebaseManager.Parameter[]
			{
				new FirebaseManager.Parameter(PARAMETER_ID, argShopData.storeProductID),
				new FirebaseManager.Parameter(PARAMETER_NAME, argShopData.productName)
			};

			FirebaseManager.Analytics.LogEvent(EVENT_BUY_IAP_PRODUCT, parameters);
		}
		#endregion Static

		/// <summary>
		/// Removing the handlers here keeps the static coupon events from holding and calling this
		/// destroyed instance's methods.
		/// </summary>
		void OnDestroy()
		{
			CouponManager.onCouponRewarded.Delete(LogCouponUse);
			FirebaseCouponBox.onFirebaseCouponRewarded.Delete(LogFirebaseCouponUse);
		}

		/// <summary>
		/// Pairs with OnDestroy: each handler added here is removed there.
		/// </summary>
		void Start()
		{
			CouponManager.onCouponRewarded.Add(LogCouponUse);
			FirebaseCouponBox.onFirebaseCouponRewarded.Add(LogFirebaseCouponUse);
		}

		/// <summary>
		/// Builds the base URL, then cloudID, "/", and the level. For example, cloudID "abc" and
		/// level 7 give ".../add/abc/7". The request runs as this instance's coroutine, so it needs
		/// a live instance.
		/// </summary>
		public void LogHeroLevel(int argLevel)
		{
			string szUri = DREAMLO_URL + NetworkManager.cloudID + "/" + argLevel.ToString();
			StartCoroutine(CoDreamlo(szUri));
		}

		/// <summary>
		/// Sends a GET request and waits for it. A network error is logged as an error; otherwise
		/// it waits for the download handler to finish and logs the response text. The using block
		/// disposes the request when the coroutine ends.
		/// </summary>
		IEnumerator CoDreamlo(string newUri)
		{
			DebugEmpty.LogFormat("NLogManager.CoDreamlo({0})", newUri);
			using (UnityWebRequest webRequest = UnityWebRequest.Get(newUri))
			{
				yield return webRequest.SendWebRequest();
				string szText = string.Empty;
				if (webRequest.isNetworkError)
				{
					DebugEmpty.LogErrorFormat("NLogManager.CoDreamlo('{0}') - isNetworkError!\nError: {1}", webRequest.url, webRequest.error);
				}
				else
				{
					// Waits frame by frame until the download handler reports done, so the text is
					// read only when complete.
					while (!webRequest.downloadHandler.isDone)
					{
						yield return null;
					}
					DebugEmpty.LogFormat("NLogManager.CoDreamlo('{0}') - Success\nReceived: {1}", webRequest.url, webRequest.downloadHandler.text);
					szText = webRequest.downloadHandler.text;
				}
			}
		}

		/// <summary>
		/// Produces "STORE_NAME(installerName, systemLanguage)", using the installer name Unity
		/// reports for this install.
		/// </summary>
		public static string GetStoreName()
		{
			return string.Format("{0}({1}, {2})", STORE_NAME, Application.installerName, Application.systemLanguage);
		}

		/// <summary>
		/// Produces "version(buildGUID, installMode, genuine)", combining the build identity with
		/// install details from Unity's Application API.
		/// </summary>
		public static string GetBuildVersion()
		{
			return string.Format("{0}({1}, {2}, {3})", Application.version, Application.buildGUID, Application.installMode, Application.genuine);
		}

		public void LogHeroLevel(string argUnitName, int argLevel)
		{

		}

		public void LogCouponUse(string argCouponID, InCouponData argCouponData)
		{
		}
		public void LogFirebaseCouponUse(FirebaseCouponData argCouponData)
		{
		}

		/// <summary>
		/// Called by LogBuyIapProduct with its raw arguments, before that method checks for null
		/// shop data.
		/// </summary>
		public void LogIapSuccess(NShopData argShopData, string argTransactionID, string argPrice)
		{
		}
	}
}
