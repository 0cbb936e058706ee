/********************************************************************
	목  적:		게임상 쓰이는 시간 관련 제어를 통합 관리하기 위한 루틴.
*********************************************************************/

using System;
using System.Collections;
using UnityEngine;
using Debug = ObvaTro.DebugEmpty;

namespace ObvaTro
{
    /// <summary>
    /// Scene component that owns the game's time handling. It keeps a nested pause count and a stop
    /// flag that together decide Time.timeScale. It syncs a server-based clock by fetching time
    /// over HTTP with fallbacks. It also tracks how long the app has been focused, in total and for
    /// the current local day.
    /// </summary>
    public class TimeManager : MonoBehaviour
    {
        public const int SECONDS_PER_MINUTE = 60;
        public const int MINUTES_PER_HOUR = 60;
        public const int HOURS_PER_DAY = 24;
        public const int SECONDS_PER_HOUR = SECONDS_PER_MINUTE * MINUTES_PER_HOUR;                  // 3600
        public const int SECONDS_PER_DAY = SECONDS_PER_MINUTE * MINUTES_PER_HOUR * HOURS_PER_DAY;   // 86400
        public const int MINUTES_PER_DAY = MINUTES_PER_HOUR * HOURS_PER_DAY;                        // 1440

        private const int EXPIRE_LIMIT = 5;

        /// <summary>
        /// When set, its result on app resume decides whether the pause taken on app pause is
        /// released. If it returns false, the pause count stays raised until someone calls
        /// ResumeGame.
        /// </summary>
        public static EventEx.Check onCheckResume = null;
        public static EventEx.Type onExpiredServerTime;

        /// <summary>
        /// Seconds spent away from the app after which a return triggers a server time refetch and
        /// onTimeOut.
        /// </summary>
        [SerializeField]
        private float resumeTimeOut = 600.0f;   // 10 minutes
        public static EventEx.Type<float> onReturnToOnline;

        public static EventEx.Type onTimeOut;
        public static EventEx.Type onPauseGame;
        public static EventEx.Type onResumeGame;
        public static EventEx.Type onGameSpeed;

        /// <summary>
        /// When neither paused nor stopped, Time.timeScale is the product of these two. For
        /// example, a base of 2 and a play scale of 1.5 give 3.
        /// </summary>
        public static ObvaTro.ObservableType.ObEncFloat baseTimeScale = new ObvaTro.ObservableType.ObEncFloat(1.0f);    // base time scale.
        public static ObvaTro.ObservableType.ObEncFloat playTimeScale = new ObvaTro.ObservableType.ObEncFloat(1.0f);    // run-time plus time scale.

        /// <summary>
        /// Remembers whether this holder has added to the pause count. Repeated Pause calls add
        /// only one count, and Resume only undoes that count. Pause goes through PauseGame, so the
        /// pause event fires when it is the first pause.
        /// </summary>
        public struct PauseHandler
        {
            private bool m_bRequested;
            public bool isRequested { get { return m_bRequested; } }

            public void Pause() { if (m_bRequested == false) { m_bRequested = true; TimeManager.PauseGame(false); } }
            public void Resume() { if (m_bRequested) { m_bRequested = false; TimeManager.ResumeGame(); } }
        };
        #region <<--- Time Manager related routine ...

        /// <summary>
        /// Nested pause counter. After two PauseGame calls and one ResumeGame call the game is
        /// still paused.
        /// </summary>
        private static int s_iPauseCount = 0;
        public static bool isGamePaused { get { return s_iPauseCount > 0; } }

        /// <summary>
        /// This Timer logic is Timescale based.
        /// </summary>
        public static bool isTimeStoped
        {
            get;
            private set;
        }

        private static float s_fFocusedTime = 0f;
        public static float focusedTime { get { return s_fFocusedTime; } }

        private static PrefsFloat s_fFocusedTimeToday = new PrefsFloat("PREFS_FOCUSED_TIME_TODAY", 0f);
        /// <summary>
        /// The value saved for today plus focus time gained since today began in this session. For
        /// example, a saved 100 s, a focus time of 50 s and a day start of 0 give 150 s. After a
        /// day change the saved part is 0 and counting restarts from the focus time at that moment.
        /// </summary>
        public static float focusedTimeToday { get { return s_fFocusedTimeToday + focusedTime - s_fFocusedTimeTodayStarted; } }

        /// <summary>
        /// Ticks of the last focused local-time update. Start restores them so a day change between
        /// sessions can be detected.
        /// </summary>
        private static PrefsLong s_lFocusedTimeSavedTime = new PrefsLong("PREFS_FOCUSED_TIME_SAVED_TIME", 0);

        private static float s_fFocusedTimeTodayStarted = 0f;

        public static ObservableType.ObEncInt focusedSeconds = new ObservableType.ObEncInt(0);

        /// <summary>
        /// Reads the engine value directly, so this is also true when time is stopped or when the
        /// base scale is 0.
        /// </summary>
        public static bool IsPaused { get { return Time.timeScale == 0; } }

        private DateTime m_dateTimeLastUpdate = DateTime.MinValue;
        private long m_iLastSeconds = 0;
        private float m_fApplicationPausedRealTime = 0f;
        /// <summary>
        /// Set on return to the app so that the next focused Update skips adding unscaledDeltaTime.
        /// That frame's delta spans the time away and would otherwise count as focus time.
        /// </summary>
        private bool m_bFocusedNow = false;

        public static void SetTimeBaseScale(float fSpeed)
        {
            baseTimeScale.Value = fSpeed;

            ApplyGameSpeed();
            Debug.LogFormat("TimeManager.SetTimeBaseScale('{0}') - previous baseTimeScale = '{1}'", baseTimeScale.Value, baseTimeScale.PreValue);
        }
        /// <summary>
        /// Only this setter raises onGameSpeed; SetTimeBaseScale does not.
        /// </summary>
        public static void SetTimeScale(float timeScale)
        {
            playTimeScale.Value = timeScale;

            ApplyGameSpeed();
            Debug.LogFormat("TimeManager.SetTimeScale('{0}') - previous playTimeScale = '{1}'", playTimeScale.Value, playTimeScale.PreValue);

            onGameSpeed.Call();
        }
        /// <summary>
        /// The count rises even when silent. onPauseGame fires only on the change from 0 to 1, so
        /// nested pauses notify once.
        /// </summary>
        public static void PauseGame(bool bSilently = false)
        {
            ++s_iPauseCount;

            ApplyGameSpeed();
            Debug.Log("TimeManager.PauseGame()");

            if (bSilently)
                return;

            if (s_iPauseCount == 1)
                onPauseGame.Call();
        }
        public static void ResumeGame()
        {
            // Extra resumes at a count of zero are ignored, so the count never goes negative.
            if (s_iPauseCount <= 0)
                return;

            --s_iPauseCount;

            if (isTimeStoped == false)
                ApplyGameSpeed();

            Debug.LogFormat("TimeManager.ResumeGame() - restored timeScale to '{0}'", Time.timeScale);

            // onResumeGame fires only when the last pause is released.
            if (s_iPauseCount == 0)
                onResumeGame.Call();
        }

        public static void ApplyGameSpeed()
        {
            if (isTimeStoped || isGamePaused)
            {
                Time.timeScale = 0.0f;
            }
            else
            {
                Time.timeScale = baseTimeScale * playTimeScale;
            }
        }

        /// <summary>
        /// Setting the flag it already has does nothing. Stopping is separate from the pause count,
        /// so a resume cannot restart stopped time.
        /// </summary>
        public static void TimeStop(bool bStop)
        {
            if (TimeManager.isTimeStoped == bStop) return;

            TimeManager.isTimeStoped = bStop;
            ApplyGameSpeed();
        }

        /// <summary>
        /// Both OnApplicationPause and OnApplicationFocus route here, so it can run once for each
        /// event. On leaving it records real time. On return it reports the time away and, past
        /// resumeTimeOut, resyncs the server clock.
        /// </summary>
        private void OnAppPaused(bool bPaused)
        {
            if (bPaused)
            {
                m_fApplicationPausedRealTime = Time.realtimeSinceStartup;
            }
            else
            {
                m_bFocusedNow = true;

                // For example, leaving at 100 s and returning at 800 s gives 700 s. That is over
                // the default 600 s, so a refetch starts and onTimeOut fires.
                float fElapsedRealTime = Time.realtimeSinceStartup - m_fApplicationPausedRealTime;
                onReturnToOnline.Call(fElapsedRealTime);

                if (fElapsedRealTime > resumeTimeOut)
                {
                    FetchServerTime();
                    onTimeOut.Call();
                }
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            Debug.LogFormat("TimeManager.OnApplicationPause('{0}')", pauseStatus);

            if (pauseStatus)
            {
                // An app pause always raises the pause count. It fires onPauseGame only if the
                // game was not already paused.
                PauseGame();
            }
            else
            {
                bool bCanResume = true;
                if (onCheckResume != null) bCanResume = onCheckResume();
                if (bCanResume) ResumeGame();
            }

            OnAppPaused(pauseStatus);
        }

        private void OnApplicationFocus(bool isFocus)
        {
            Debug.LogFormat("TimeManager.OnApplicationFocus('{0}')", isFocus);
            // Losing focus counts as time away for the timing above but does not touch the pause
            // count.
            OnAppPaused(!isFocus);
        }

        private void OnDestroy()
        {
            // Saves today's focus total and the last update time so the next session can continue
            // today's count or detect that a day has passed.
            s_fFocusedTimeToday.Value = focusedTimeToday;
            s_lFocusedTimeSavedTime.Value = m_dateTimeLastUpdate.Ticks;
        }

        #endregion ..My Routine --->>
        #region <<--- Real-time Clock related ...

        private void Awake()
        {
        }

        // Use this for initialization
        private void Start()
        {
            // Restores the saved ticks. A first run gives DateTime.MinValue.
            m_dateTimeLastUpdate = new DateTime(s_lFocusedTimeSavedTime);

            // Starts with a zero gap from the device clock. Until the fetch chain finishes, Now
            // and LocalNow read the system clock directly anyway.
            SetServerTime(DateTime.UtcNow);
            FetchServerTime();
        }

        // Update is called once per frame
        private void Update()
        {
            DateTime dateLocalTime = TimeManager.LocalNow;

            // Whole seconds since year 1, so onSeconds fires once for each new second of local
            // time, whatever the frame rate.
            long iSeconds = dateLocalTime.Ticks / TimeSpan.TicksPerSecond;
            if (iSeconds > m_iLastSeconds)
            {
                m_iLastSeconds = iSeconds;
                onSeconds.Call(dateLocalTime);
            }

            // Clock updates and focus tracking wait until the first fetch chain has ended, with or
            // without success.
            if (TimeManager.isFetchedFinished)
            {
                UpdateTime();

                if (Application.isFocused)
                {
                    if (m_bFocusedNow)
                    {
                        m_bFocusedNow = false;
                    }
                    else
                        s_fFocusedTime += Time.unscaledDeltaTime;

                    // On a local day change, today's saved total resets and today's count restarts
                    // from the current focus time.
                    if (m_dateTimeLastUpdate.HasDayPassed(dateLocalTime))
                    {
                        s_fFocusedTimeToday.Value = 0.0f;
                        s_fFocusedTimeTodayStarted = s_fFocusedTime;

                        onLocalDayPassed.Call();
                    }

                    focusedSeconds.Value = (int)s_fFocusedTime;
                    m_dateTimeLastUpdate = dateLocalTime;
                }
            }

            float fTime = Time.realtimeSinceStartup;
            // Periodic resync. Each attempt moves the due time on by fetchInterval, and a
            // successful fetch sets it to now plus fetchInterval. Any running fetch is stopped
            // first, because FetchServerTime returns early while one is running.
            if (fTime > s_fNextServerFetchRealTime)
            {
                s_fNextServerFetchRealTime += fetchInterval;

                this.SafeStopCo(ref m_coFetchServerTime);
                FetchServerTime();
            }

            // Expired when Now is more than expireServerTime seconds away from the last
            // successfully fetched time, in either direction. While nothing has been fetched, the
            // stored value is DateTime.MinValue, so this stays true.
            s_bExpiredServerTime = Math.Abs(((System.DateTime)TimeManager.Now - (System.DateTime)TimeManager.s_dateLastFetched).TotalSeconds) > expireServerTime;
        }
        #endregion ...Real-time Clock related -->>
        #region <<---------- ITime Interface ...

        private static DateTime s_dateServerTime = DateTime.MinValue;
        public static DateTime GetTime() => Now;

        private static DateTime s_dateLocalTime = DateTime.MinValue;
        public static DateTime GetLocalTime() => LocalNow;

        /// <summary>
        /// Before the fetch chain finishes these read the system clocks. After that they return the
        /// values last computed by UpdateTime.
        /// </summary>
        public static DateTime Now => isFetchedFinished ? s_dateServerTime : DateTime.UtcNow;
        public static DateTime LocalNow => isFetchedFinished ? s_dateLocalTime : DateTime.Now;

        /// <summary>
        /// The client gap is server UTC minus device UTC, and the local gap is the device's local
        /// offset from UTC. For example, a server 30 s ahead gives a client gap of +30 s, so Now is
        /// device UTC plus 30 s.
        /// </summary>
        private TimeSpan m_timeClientGap = TimeSpan.MinValue;
        private TimeSpan m_timeLocalGap = TimeSpan.MinValue;

        #endregion ... ITime Interface ------->>

        // Data synch with server related..
        [SerializeField]
        private float fetchInterval = 600.0f;   // 10 minute

        /// <summary>
        /// One day in seconds.
        /// </summary>
        [SerializeField]
        private float expireServerTime = 86400.0f;

        /// <summary>
        /// Synced reflects only the latest fetch attempt. The fetched-finished flag turns true once
        /// the first fetch chain ends and is never reset.
        /// </summary>
        private static bool s_bSyncedServerTime = false;
        public static bool isSyncedServerTime => s_bSyncedServerTime;
        private static bool s_bFetchedFinished = false;
        private static bool isFetchedFinished => s_bFetchedFinished;

        #region <<--- My Routine ...

        #region <<--- Fetch Server time ...
        private static PrefsDateTime s_dateLastFetched = new PrefsDateTime("PREFS_LAST_FETCHED_SERVER_TIME", DateTime.MinValue);
        private static bool s_bExpiredServerTime = false;
        public static bool isExpiredServerTime => s_bExpiredServerTime;
        public static EventEx.Type onLocalDayPassed;
        public static EventEx.Type<DateTime> onSeconds;

        private MonoCoroutine m_coFetchServerTime;
        private bool isFetching => m_coFetchServerTime.IsRunning();
        private static float s_fNextServerFetchRealTime = 0f;

        private void SetServerTime(DateTime newServerTime)
        {
            Debug.LogFormat("TimeManager.SetServerTime('{0}')", newServerTime);

            // initialize client gap time.
            m_timeClientGap = newServerTime - DateTime.UtcNow;
            // The local offset is captured at sync time. A later change in the device's offset is
            // picked up only at the next SetServerTime.
            m_timeLocalGap = DateTime.Now - DateTime.UtcNow;

            UpdateTime();
        }

        private void UpdateTime()
        {
            // Both clocks follow the device UTC clock shifted by the gaps, so they advance between
            // syncs without network calls.
            s_dateServerTime = DateTime.UtcNow + m_timeClientGap;
            s_dateLocalTime = s_dateServerTime + m_timeLocalGap;
        }

        #region <<--- Process by HTTP/UNET requests ...

        /// <summary>
        /// Only one fetch coroutine runs at a time; a call while one is running is ignored.
        /// </summary>
        private void FetchServerTime()
        {
            Debug.LogFormat($"TimeManager.FetchServerTime() - Started");

            if (m_coFetchServerTime.IsRunning())
            {
                Debug.LogWarningFormat($"TimeManager.FetchServerTime() - isRunning");
                return;
            }

            this.SafeStartCo(ref m_coFetchServerTime, CoFetchServerTime());

            Debug.LogFormat($"TimeManager.FetchServerTime() - Ended");
        }

        /// <summary>
        /// Tries the primary server, then the fallback, then settles on the device clock. Each
        /// inner coroutine is stepped by hand and its yields are forwarded, so the whole chain runs
        /// as one coroutine.
        /// </summary>
        private IEnumerator CoFetchServerTime()
        {
            Debug.LogFormat("TimeManager.CoFetchServerTime() - Started");

            // Plan 1) Primary time server
            IEnumerator coServerTime = CoFetchServerTime(SyletoTimeServer.Uri, SyletoTimeServer.Parse);
            while (coServerTime.MoveNext())
                yield return coServerTime.Current;

            // Plan 2) If unable to obtain the primary server time, try the fallback server.
            if (isSyncedServerTime == false)
            {
                coServerTime = CoFetchServerTime(TimeGoogleUserContents.Uri, TimeGoogleUserContents.Parse);
                while (coServerTime.MoveNext())
                    yield return coServerTime.Current;
            }

            // Plan 3) If unable to obtain any server time, set it to Local Time.
            if (isSyncedServerTime == false)
            {
                SetServerTime(DateTime.UtcNow);
            }

            s_bFetchedFinished = true;
            Debug.LogFormat("TimeManager.CoFetchServerTime() - s_bFetchedFinished = true");
        }

        /// <summary>
        /// Fetches one address and parses it. Any parse result decides the synced flag. On success
        /// it stores the fetched time, schedules the next fetch and resets the gaps.
        /// </summary>
        IEnumerator CoFetchServerTime(string newUri, EventEx.Check<ITime, string> newParser)
        {
            Debug.LogFormat("TimeManager.CoFetchServerTime({0})", newUri);

            ITime time = null;

            if (newParser != null)
            {
                using (var webRequest = UnityEngine.Networking.UnityWebRequest.Get(newUri))
                {
                    yield return webRequest.SendWebRequest();

                    string szText = string.Empty;

                    // Show results as text
                    if (webRequest.isNetworkError || webRequest.isHttpError)
                    {
                        Debug.LogErrorFormat("TimeManager.OnGetRequest('{0}') - isNetworkError!\nError: {1}", webRequest.url, webRequest.error);
                    }
                    else
                    {
                        var handler = webRequest.downloadHandler;
                        while (handler.isDone == false)
                            yield return null;
                        Debug.LogFormat("TimeManager.OnGetRequest('{0}') - Success\nReceived: {1}", webRequest.url, webRequest.downloadHandler.text);

                        szText = webRequest.downloadHandler.text;
                    }

                    // The parser runs even after an error, so an error gives a null result here
                    // rather than ending the coroutine early.
                    time = newParser(szText);
                }
            }

            if (time == null)
            {
                s_bSyncedServerTime = false;
            }
            else
            {
                s_bSyncedServerTime = true;

                DateTime dateServer = time.UtcNow;
                s_dateLastFetched.Value = dateServer;
                s_fNextServerFetchRealTime = Time.realtimeSinceStartup + fetchInterval;

                SetServerTime(dateServer);
            }
        }
        #endregion ...Process by HTTP/UNET requests --->>
        #endregion ...Fetch Server time --->>
        #endregion ... My Routine --->>
    }
}
