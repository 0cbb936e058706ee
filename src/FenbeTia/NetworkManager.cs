/*
 * Keeps one shared WebSocket connection to the game server and turns the app's requests and the
 * server's JSON replies into calls on static event objects. Requests go through ReqSend, which
 * sends at once when the socket is open and otherwise queues the message. FixedUpdate drains that
 * queue in ProcessSendQueue, which first reconnects with a bounded number of retries, then logs
 * in, and only then sends. Replies arrive on the socket's callback thread in OnMessage, are
 * buffered under a lock, and are decoded and dispatched by actionName from Update on Unity's main
 * thread. Login, nickname, rank, wave and guild state live in static fields, and each sent request
 * is remembered by action name so a reply handler can look up the request it answers.
 */
using System.Collections.Generic;
using ObvaTro;
using static ObvaTro.EventEx;
using ObvaTro.ObservableType;
using Syleto.Obnenor;
using UnityEngine;
using WebSocketSharp;

namespace FenbeTia
{
	/// <summary>
	/// The socket, both queues, the sent-message table and the login state are static and shared by
	/// every instance, while the retry counters are per instance.
	/// </summary>
	public class NetworkManager : MonoBehaviour
	{
		public static Type onOpen = new Type();
		public static Type onClose = new Type();
		public static Type<System.Exception, string> onError = new Type<System.Exception, string>();

		/// <summary>
		/// Receives the messages that were still queued when reconnecting gave up. The queue is
		/// emptied before this is called, so those messages are not sent unless a handler requests
		/// them again.
		/// </summary>
		public static Type<SendMessage[]> onConnectFailed = new Type<SendMessage[]>();
		/// <summary>
		/// Read from the environment on each access and falls back to a built-in default when the
		/// variable is unset; it matters only when Initialize creates the socket.
		/// </summary>
		static string SERVER_URL { get { return System.Environment.GetEnvironmentVariable("FENBETIA_SERVER_URL") ?? "ws://203.0.113.10:10180"; } }
		int m_iRetryConnectCount = 0;
		float m_fNextRetryConnectTime = 0f;
		static WebSocket s_ws = null;
		/// <summary>
		/// Incremented just before each socket send and decremented by SendResult right after it;
		/// OnClose resets it to zero.
		/// </summary>
		public static ValueThreadSafe<int> waitingSendResult = new ValueThreadSafe<int>(0);
		/// <summary>
		/// Outgoing messages waiting for an open, logged-in connection. A null entry is allowed: it
		/// makes the queue non-empty and is discarded when drained.
		/// </summary>
		static Queue<SendMessage> s_queueMessages = new Queue<SendMessage>();
		/// <summary>
		/// Filled from the socket's thread in OnMessage and drained on the main thread in
		/// ProcessRecvQueue, both while holding m_lockRecvQueue.
		/// </summary>
		static Queue<string> s_queueRecvData = new Queue<string>();
		/// <summary>
		/// Holds the last sent message per action name. A second send of the same action replaces
		/// the first, so a reply can only be matched to the most recent request of its kind.
		/// </summary>
		static Dictionary<string, SendMessage> s_sendedMessages = new Dictionary<string, SendMessage>();
		private object m_lockSendQueue = new object ();
		private object m_lockRecvQueue = new object ();

		/// <summary>
		/// Moves LOG_OUT to REQ_LOGIN when the auth message goes out, REQ_LOGIN to LOG_IN on a
		/// successful auth reply, and back to LOG_OUT on a failed auth reply or when the socket
		/// closes.
		/// </summary>
		enum LOGIN_STATE
		{
			LOG_OUT,
			REQ_LOGIN,
			LOG_IN,
		}

		static LOGIN_STATE s_eLoginState = LOGIN_STATE.LOG_OUT;
		[SerializeField] int m_iMaxRetryConnectCount = 3;
		[SerializeField] float m_fRetryConnectInterval = 1f;
		#region status
		static bool isOpen
		{
			get
			{
				if (s_ws == null || s_ws.ReadyState != WebSocketState.Open)
					return false;

				return true;
			}
		}
		#endregion

		#region process
		void Initialize()
		{
			// Because the socket is static, only the first call creates it and hooks the four
			// handlers; later calls reuse it unchanged.
			if (s_ws == null)
			{
				s_ws = new WebSocket (SERVER_URL);
				s_ws.OnOpen += OnOpen;
				s_ws.OnMessage += OnMessage;
				s_ws.OnError += OnError;
				s_ws.OnClose += OnClose;
			}
		}

		/// <summary>
		/// Returns false when there is no socket or it is already open. Otherwise it starts Connect
		/// on a pool thread and returns true before any connection exists, so the outcome shows up
		/// later through OnOpen, OnError, OnClose and isOpen.
		/// </summary>
		static bool TryConnect()
		{
			if (s_ws == null || s_ws.ReadyState == WebSocketState.Open)
				return false;
			
			System.Threading.ThreadPool.QueueUserWorkItem (_ => s_ws.Connect ()); // the async calls of WebSocketSharp throw on .NET (no BeginInvoke)
			return true;
		}

		static void Close()
		{
			if (s_ws == null)
				return;

			// Skipped while already closing or closed, so a second Close is not queued behind the
			// first.
			if (s_ws.ReadyState != WebSocketState.Closed
			    && s_ws.ReadyState != WebSocketState.Closing)
			{
				System.Threading.ThreadPool.QueueUserWorkItem (_ => s_ws.Close ());
			}
		}

		/// <summary>
		/// Returns false when the socket is not open or the current cloudID is blacklisted, and
		/// leaves queuing to the caller. It checks only the socket state, not the login state.
		/// </summary>
		static bool Send(string szMessage)
		{
			if (!isOpen)
				return false;

			if(FirebaseConfig.IsBlackList(cloudID, false))
				return false;

			// The pending count goes up here and SendResult lowers it again straight after the
			// synchronous send.
			waitingSendResult.value++;
			s_ws.Send (szMessage); SendResult (true);

			DebugEmpty.LogFormat("Send({0})", szMessage);

			return true;
		}

		/// <summary>
		/// Lowers the pending count by one and clamps it at zero. For example, if OnClose has reset
		/// the count to 0, then 0 - 1 = -1 is stored as 0.
		/// </summary>
		static void SendResult(bool argSuccess)
		{
			int iSendResult = waitingSendResult.value - 1;
			if (iSendResult < 0)
				iSendResult = 0;
			waitingSendResult.value = iSendResult;
		}




		/// <summary>
		/// Ignores null. A message that went out is remembered by action name for its reply
		/// handler, and one that could not be sent is queued for ProcessSendQueue.
		/// </summary>
		public static void ReqSend(SendMessage argMessage)
		{
			if (argMessage == null)
				return;

			if (Send (argMessage.GetMessage ()))
			{
				s_sendedMessages [argMessage.actionName] = argMessage;
			}
			else
			{
				// A blacklisted account's message is dropped here instead of being queued, so it
				// is never retried.
				if(FirebaseConfig.IsBlackList(cloudID, false)) return;

				DebugEmpty.LogFormat ("ReqSend({0}) - Added send queue", argMessage.actionName);
				s_queueMessages.Enqueue (argMessage);
			}
		}

		static void OnOpen (object sender, System.EventArgs eventArgs)
		{
			DebugEmpty.LogFormat ("OnOpen - {0}", eventArgs);
			onOpen.Call ();
		}

		/// <summary>
		/// Runs on the socket's own thread, so it only copies the text into the receive queue.
		/// Parsing and every reply handler run later from Update on the main thread. Messages with
		/// empty Data are not queued.
		/// </summary>
		void OnMessage (object sender, MessageEventArgs eventArgs)
		{
			if (eventArgs == null)
				return;

			DebugEmpty.LogFormat ("OnMessage - Data : {0}, IsBinary : {1}, IsPing : {2}, IsText : {3}, RawData : {4}", eventArgs.Data, eventArgs.IsBinary, eventArgs.IsPing, eventArgs.IsText, eventArgs.RawData.ToString ());

			if (!string.IsNullOrEmpty (eventArgs.Data))
			{
				lock (m_lockRecvQueue)
				{
					s_queueRecvData.Enqueue (eventArgs.Data);
				}
			}
		}

		static void OnError (object sender, ErrorEventArgs eventArgs)
		{
			DebugEmpty.LogErrorFormat ("OnError - Exception : {0}, Message : {1}", eventArgs.Exception, eventArgs.Message);
			onError.Call (eventArgs.Exception, eventArgs.Message);
		}

		/// <summary>
		/// Losing the connection also drops the login, so the next ProcessSendQueue pass logs in
		/// again before sending queued messages.
		/// </summary>
		static void OnClose (object sender, CloseEventArgs eventArgs)
		{
			DebugEmpty.LogErrorFormat ("OnClose - Code : {0}, Reason : {1}, WasClean : {2}", eventArgs.Code, eventArgs.Reason, eventArgs.WasClean);
			s_eLoginState = LOGIN_STATE.LOG_OUT;
			waitingSendResult.value = 0;

			onClose.Call ();
		}

		/// <summary>
		/// Does at most one step per physics tick: a connect attempt, a login request or draining
		/// the queue. It returns right after a connect or login step, so a later tick sees the
		/// result.
		/// </summary>
		void ProcessSendQueue()
		{
			int iCount = s_queueMessages.Count;
			// With an empty queue nothing happens, not even a reconnect, so OnSignedInChanged's
			// null entry is what starts the first connect and login.
			if(iCount <= 0)
				return;
			
			if (!isOpen)
			{
				// Waits out the retry interval measured in real time, so the wait is not scaled by
				// Time.timeScale.
				if (m_fNextRetryConnectTime > Time.realtimeSinceStartup)
					return;

				// The count is compared after each attempt has raised it. With a maximum of 3,
				// attempts run at counts 0, 1, 2 and 3, the count reaches 4, and the next due tick
				// gives up. It then hands the queue to onConnectFailed and resets the counters for
				// a fresh cycle.
				if (m_iRetryConnectCount > m_iMaxRetryConnectCount)
				{
					SendMessage[] queueMessages = s_queueMessages.ToArray ();
					s_queueMessages.Clear ();

					m_iRetryConnectCount = 0;
					m_fNextRetryConnectTime = 0f;
					
					onConnectFailed.Call (queueMessages);
					return;
				}
				else
				{
					// The result of TryConnect is not checked, so the attempt is counted even when
					// no socket exists yet.
					TryConnect ();
					m_iRetryConnectCount++;
					m_fNextRetryConnectTime = Time.realtimeSinceStartup + m_fRetryConnectInterval;
					return;
				}
			}
			else
			{
				// An open socket clears the retry state, so a later drop starts again with the
				// full number of attempts.
				m_iRetryConnectCount = 0;
				m_fNextRetryConnectTime = 0f;
			}

			// While a login is pending, SendLogin returns at once because the state is REQ_LOGIN.
			// Queued messages therefore wait until the auth reply sets LOG_IN.
			if (!isLogin)
			{
				SendLogin(cloudID);
				return;
			}

			while (s_queueMessages.Count > 0)
			{
				SendMessage sendMessage = s_queueMessages.Dequeue();
				// This is where the null placeholders from OnSignedInChanged are discarded once
				// the login has completed.
				if (sendMessage == null)
					continue;

				//send
				waitingSendResult.value++;
				string szMessage = sendMessage.GetMessage();
				s_ws.Send(szMessage); SendResult(true);
				// Recorded the same way ReqSend does it, so reply handlers can find the request
				// through GetSendedMessage or PopSendedMessage.
				s_sendedMessages[sendMessage.actionName] = sendMessage;
				DebugEmpty.LogFormat("ProcessSendQueue.Send({0})", szMessage);
			}
		}

		/// <summary>
		/// The lock is held for the whole drain, including the handlers, so OnMessage on the socket
		/// thread waits until the batch has been dispatched.
		/// </summary>
		void ProcessRecvQueue ()
		{
			lock (m_lockRecvQueue)
			{
				while (s_queueRecvData.Count > 0)
				{
					string szJson = s_queueRecvData.Dequeue ();
					if (string.IsNullOrEmpty (szJson))
						continue;

					// Each reply is parsed once as RecvMessage only to read actionName, then again
					// as the concrete reply type below. A reply whose actionName is not listed is
					// dropped without notice.
					RecvMessage recvMessage = JsonUtility.FromJson<RecvMessage> (szJson);
					if (recvMessage == null)
						continue;

					switch (recvMessage.actionName)
					{
						case "regist":
							RecvRegist (JsonUtility.FromJson<RecvRegist> (szJson));
							break;
						case "auth":
							RecvLogin (JsonUtility.FromJson<RecvAuth> (szJson));
							break;
						case "info":
							RecvUserInfo (JsonUtility.FromJson<RecvInfo> (szJson));
							break;
						case "wave":
							RecvWave (JsonUtility.FromJson<RecvWave> (szJson));
							break;
						case "rank":
							RecvRank (JsonUtility.FromJson<RecvRank> (szJson));
							break;
						case "season_rank":
							RecvSeasonRank(JsonUtility.FromJson<RecvSeasonRank>(szJson));
							break;
						case "change_info":
							RecvInfoChange (JsonUtility.FromJson<RecvChangeInfo> (szJson));
							break;

						case "guild_list":
							RecvGuildList (JsonUtility.FromJson<RecvGuildList> (szJson));
							break;
						case "guild_create":
							RecvGuildCreate (JsonUtility.FromJson<RecvGuildCreate> (szJson));
							break;
						case "guild_info":
							RecvGuildInfo (JsonUtility.FromJson<RecvGuildInfo> (szJson));
							break;
						case "guild_join":
							RecvGuildJoin (JsonUtility.FromJson<RecvGuildJoin> (szJson));
							break;
						case "guild_promote":
							RecvGuildPromote (JsonUtility.FromJson<RecvGuildPromote> (szJson));
							break;
						case "guild_exit":
							RecvGuildExit (JsonUtility.FromJson<RecvGuildExit> (szJson));
							break;
						case "guild_kick":
							RecvGuildKick (JsonUtility.FromJson<RecvGuildKick> (szJson));
							break;
						case "guild_change_info":
							RecvGuildChangeInfo (JsonUtility.FromJson<RecvGuildChangeInfo> (szJson));
							break;
						case "guild_rank":
							RecvGuildRank (JsonUtility.FromJson<RecvGuildRank> (szJson));
							break;
						case "guild_season_rank":
							RecvGuildSeasonRank (JsonUtility.FromJson<RecvGuildSeasonRank> (szJson));
							break;
						case "guild_attend":
							RecvGuildAttend (JsonUtility.FromJson<RecvGuildAttend> (szJson));
							break;
					}
				}
			}
		}

		/// <summary>
		/// Returns the remembered request without removing it. The result is null for an empty
		/// action, a missing entry, or an entry that is not a T.
		/// </summary>
		public static T GetSendedMessage<T>(string argAction) where T : SendMessage
		{
			if (string.IsNullOrEmpty (argAction))
				return null;

			SendMessage pSendMessage;
			if (s_sendedMessages.TryGetValue (argAction, out pSendMessage))
				return pSendMessage as T;
			else
				return null;
		}

		/// <summary>
		/// Works like GetSendedMessage but removes the entry, so a reply consumes its request and a
		/// second reply for the same action finds nothing.
		/// </summary>
		public static T PopSendedMessage<T>(RecvMessage argRecvMsg) where  T:SendMessage
		{
			if (argRecvMsg == null)
				return null;

			SendMessage pSendMessage;
			if (s_sendedMessages.TryGetValue (argRecvMsg.actionName, out pSendMessage))
			{
				s_sendedMessages.Remove (argRecvMsg.actionName);
				return pSendMessage as T;
			}
			else
				return null;
		}
		#endregion

		#region event
		/// <summary>
		/// Empty until OnSignedInChanged first runs. It serves both as the cached identity for
		/// change detection and as the ID sent with every request.
		/// </summary>
		static string s_cloudID = string.Empty;
		/// <summary>
		/// Ignores its flag and compares the platform player ID with the cached one, so it acts
		/// only when the identity changes. It then closes the socket so OnClose drops the login,
		/// and enqueues a null so ProcessSendQueue reconnects and logs in with the new ID.
		/// </summary>
		void OnSignedInChanged(bool bSignedIn)
		{
			if (s_cloudID == ObnenorSDKManager.PlayerID)
				return;

			s_cloudID = ObnenorSDKManager.PlayerID;

			Close ();

			s_queueMessages.Enqueue(null);
		}

		bool m_bCloudRestoration = false;
		void OnCloudLoadComplete()
		{
			// The flag is cleared before sending, so a repeated load complete does not send the
			// stage a second time.
			if (m_bCloudRestoration)
			{
				m_bCloudRestoration = false;
				SendUserWave(NUserManager.currentStage);
			}
		}

		/// <summary>
		/// Removes the same two handlers that Start registered. The static socket, queues and state
		/// are left as they are.
		/// </summary>
		void OnDestroy()
		{
			ObnenorSDKManager.onLoadComplete.Delete(OnCloudLoadComplete);
			ObnenorSDKManager.OnSignedInChanged -= OnSignedInChanged;
		}
		#endregion

		#region Unity
		void Awake()
		{
		}

		/// <summary>
		/// The handler is called once with the current sign-in state before Initialize runs. On
		/// first start the socket does not exist yet, so Close does nothing and the queued null is
		/// what triggers the first connect.
		/// </summary>
		void Start()
		{
			ObnenorSDKManager.onLoadComplete.Add(OnCloudLoadComplete);
			ObnenorSDKManager.OnSignedInChanged += OnSignedInChanged;
			OnSignedInChanged (ObnenorSDKManager.IsSignedIn);

			Initialize ();
		}

		/// <summary>
		/// Replies are handled once per rendered frame while sends run in FixedUpdate; both run on
		/// Unity's main thread.
		/// </summary>
		void Update()
		{
			ProcessRecvQueue ();

			waitingSendResult.Update ();
		}

		void FixedUpdate()
		{
			ProcessSendQueue ();
		}
		#endregion

		#region Login
		public static bool isLogin { get { return s_eLoginState == LOGIN_STATE.LOG_IN; } }
		public static string cloudID { get { return s_cloudID; } }

		static string s_userNickname = string.Empty;
		public static string userNickname { get { return s_userNickname; } }

		static ObInt s_userImage = new ObInt(0);
		public static ObInt userImage { get { return s_userImage; } }

		static ObEncInt s_userRank = new ObEncInt();
		public static ObEncInt userRank { get { return s_userRank; } }

		static ObEncInt s_userSeasonRank = new ObEncInt();
		public static ObEncInt userSeasonRank { get { return s_userSeasonRank; } }

		static int s_iServerWave = 0;

		public static Type onNotLogIn = new Type();

		/// <summary>
		/// Checks network reachability first and then the login state. onNotLogIn is called only
		/// when argNotice is true, the network check passed and no login has completed.
		/// </summary>
		public static bool CheckLogIn(bool argNotice = false)
		{
			if(!NetworkStatus.CheckNetworkConnection(argNotice))
				return false;

			if(isLogin)
				return true;

			if(argNotice)
			{
				onNotLogIn.Call();
			}

			return false;
		}

		/// <summary>
		/// Does nothing unless logged out and an ID is known, and it passes the same ID for both
		/// SendAuth arguments. The state moves to REQ_LOGIN only if the send went out, so a closed
		/// socket leaves it at LOG_OUT and the next tick tries again.
		/// </summary>
		void SendLogin(string argCloudID)
		{
			if (s_eLoginState != LOGIN_STATE.LOG_OUT)
				return;

			if(string.IsNullOrEmpty(argCloudID))
				return;

			SendAuth send = new SendAuth (argCloudID, argCloudID);
			if (Send (send.GetMessage ()))
			{
				s_eLoginState = LOGIN_STATE.REQ_LOGIN;
			}
		}

		const int DEFAULT_PROFILE_IMAGE = 101001;
		public static Type<int, int, On> onAlertClientReset = new Type<int, int, On>();
		/// <summary>
		/// On failure the state returns to LOG_OUT. An error ending in "not found" starts a
		/// registration with the player ID as nickname and DEFAULT_PROFILE_IMAGE, and that reply
		/// leads back to SendLogin. On success it copies guild, nickname, image, ranks and server
		/// wave, calls onAuth, and pushes the local stage when it is ahead. For example, a local
		/// stage of 42 against a server wave of 40 sends 42, while 40 against 42 sends nothing.
		/// </summary>
		void RecvLogin (RecvAuth argMessage)
		{
			if (argMessage == null)
				return;

			if (!argMessage.isSuccess)
			{
                s_eLoginState = LOGIN_STATE.LOG_OUT;

                if (argMessage.errorMsg.EndsWith ("not found")) {
					SendRegist (ObnenorSDKManager.PlayerID , DEFAULT_PROFILE_IMAGE);
				} else {
					onMessageFailed.Call (argMessage);
				}
				return;
			}
			s_eLoginState = LOGIN_STATE.LOG_IN;
			s_iGuildID = argMessage.guildID;
			s_userNickname = argMessage.userNick;
			userImage.Value = argMessage.userImage;
			userRank.Value = argMessage.userRank;
			userSeasonRank.Value = argMessage.userSeasonRank;
			s_iServerWave = argMessage.userWave;

			onAuth.Call (argMessage);

			int iStage = NUserManager.currentStage;
			if (iStage > s_iServerWave)
			{
				SendUserWave (iStage);
			}
		}
		#endregion

		#region Regist
		/// <summary>
		/// Goes straight through Send. It is neither queued nor remembered in s_sendedMessages.
		/// </summary>
		void SendRegist (string argNickname, int argProfile)
		{
			SendRegist send = new SendRegist (cloudID, cloudID, argNickname, argProfile);
			Send (send.GetMessage ());
		}

		/// <summary>
		/// A successful registration is followed by a fresh login. SendLogin proceeds because the
		/// failed auth reply has already reset the state to LOG_OUT.
		/// </summary>
		void RecvRegist (RecvRegist argMessage)
		{
			if (argMessage == null)
				return;

			if (!argMessage.isSuccess)
			{
				onMessageFailed.Call (argMessage);
				return;
			}
			SendLogin (cloudID);
		}
		#endregion

		#region Wave
        /// <summary>
        /// Sends at once when the socket is open and does not queue. RecvLogin sends the local
        /// stage again after the next login when it exceeds the server's wave.
        /// </summary>
        public static void SendUserWave (int argWave)
		{
			if(string.IsNullOrEmpty(cloudID))
				return;
			
			SendWave send = new SendWave (cloudID, argWave);
			Send (send.GetMessage ());
		}

		void RecvWave (RecvWave message)
		{
			if (message == null)
				return;

			// A failed wave reply is dropped without any callback.
			if (!message.isSuccess)
			{
				return;
			}

			// The previous values are reset before the new ranks are assigned, and then onWave
			// receives the whole reply.
			userRank.ResetPrevalue ();
			userSeasonRank.ResetPrevalue ();

			userRank.Value = message.userRank;
			userSeasonRank.Value = message.userSeasonRank;
			s_iServerWave = message.userWave;

			onWave.Call (message);
		}
		#endregion

		#region Rank
		public static Type<RecvAuth> onAuth = new Type<RecvAuth> ();
		public static Type<RecvInfo> onUserInfo = new Type<RecvInfo> ();
		public static Type<RecvChangeInfo> onUserInfoChanged = new Type<RecvChangeInfo> ();
		public static Type<RecvWave> onWave = new Type<RecvWave> ();
		public static Type<RecvRank> onRank = new Type<RecvRank> ();
		public static Type<RecvSeasonRank>  onSeasonRank = new Type<RecvSeasonRank>();
		public static Type<RecvMessage> onMessageFailed = new Type<RecvMessage>();

		/// <summary>
		/// Requires platform sign-in, not a server login. ReqSend queues the request when the
		/// socket is not ready yet.
		/// </summary>
		public static void ReqRank ()
		{
			if (!ObnenorSDKManager.CheckSignedIn(true))
				return;

			ReqSend (new SendRank (cloudID));
		}

		public static void ReqRank (int argBegin, int argEnd)
		{
			if (!ObnenorSDKManager.CheckSignedIn(true))
				return;
			
			ReqSend (new SendRankRange (cloudID, argBegin, argEnd));
		}

		/// <summary>
		/// Only the user's own rank is stored here; the rest of the reply is left to the onRank
		/// handlers.
		/// </summary>
		void RecvRank (RecvRank message)
		{
			if (message == null)
				return;

			if (!message.isSuccess)
			{
				onMessageFailed.Call (message);
				return;
			}

			userRank.Value = message.userRank;
			onRank.Call (message);
		}

		public static void ReqSeasonRank()
		{
			if (!ObnenorSDKManager.CheckSignedIn(true))
				return;

			ReqSend(new SendSeasonRank(cloudID));
		}

		public static void ReqSeasonRank(int argBegin, int argEnd)
		{
			if (!ObnenorSDKManager.CheckSignedIn(true))
				return;
			
			ReqSend(new SendSeasonRankRange(cloudID, argBegin, argEnd));
		}

		void RecvSeasonRank(RecvSeasonRank message)
		{
			if (message == null)
				return;

			if (!message.isSuccess) {
				onMessageFailed.Call (message);
				return;
			}
			
			// A season rank reply carries the user's season rank in its userRank field.
			userSeasonRank.Value = message.userRank;
			onSeasonRank.Call (message);
		}
		#endregion

		#region UserInfo
		public static void ReqUserInfo (string argUserID)
		{
			if (!ObnenorSDKManager.CheckSignedIn(true))
				return;

			ReqSend (new SendInfo (cloudID, argUserID));
		}

		void RecvUserInfo (RecvInfo argMessage)
		{
			if (argMessage == null)
				return;
			
			if (!argMessage.isSuccess)
			{
				onMessageFailed.Call (argMessage);
				return;
			}

			onUserInfo.Call (argMessage);
		}

		/// <summary>
		/// Maps picture 0 to the default first and skips the request when nothing would change. For
		/// example, the same nickname with picture 0 and a stored image of 101001 sends nothing.
		/// </summary>
		public static void ReqInfoChange (string argNickname, int argPicture)
		{
			if (string.IsNullOrEmpty (cloudID))
				return;
			
			if (argPicture == 0)
				argPicture = DEFAULT_PROFILE_IMAGE;

			if (s_userNickname == argNickname && userImage.Value == argPicture)
				return;

			ReqSend (new SendChangeInfo (cloudID, argNickname, argPicture));
		}

		void RecvInfoChange (RecvChangeInfo argMessage)
		{
			if (argMessage == null)
				return;

			if (!argMessage.isSuccess)
			{
				onMessageFailed.Call (argMessage);
				return;
			}

			// Nickname and image are taken from the remembered request, not from the reply, so
			// local state changes only while the matching SendChangeInfo is still stored.
			SendChangeInfo sendInfo = PopSendedMessage<SendChangeInfo> (argMessage);
			if (sendInfo == null)
				return;

			s_userNickname = sendInfo.userNick;
			userImage.Value = sendInfo.userImage;

			onUserInfoChanged.Call (argMessage);
		}
		#endregion

		#region Guild
		public const int MAX_GUILD_MEMBER = 20;
		/// <summary>
		/// Zero means no guild. It is set by the login, create and join replies, and cleared by an
		/// exit or by an info reply saying the player's own guild is gone.
		/// </summary>
		static int s_iGuildID = 0;
		public static int guildID { get { return s_iGuildID; } }
		public static bool isGuildMember {get { return s_iGuildID > 0;}}

		public static Type<RecvGuildList> onGuildList = new Type<RecvGuildList> ();
		public static Type<RecvGuildCreate> onGuildCreate = new Type<RecvGuildCreate> ();
		public static Type<RecvGuildInfo> onGuildInfo = new Type<RecvGuildInfo> ();
		public static Type<RecvGuildJoin> onGuildJoin = new Type<RecvGuildJoin> ();
		public static Type<RecvGuildPromote> onGuildPromote = new Type<RecvGuildPromote> ();
		public static Type<RecvGuildExit> onGuildExit = new Type<RecvGuildExit> ();
		public static Type<RecvGuildKick> onGuildKick = new Type<RecvGuildKick> ();
		public static Type<RecvGuildChangeInfo> onGuildChangeInfo = new Type<RecvGuildChangeInfo> ();
		public static Type<RecvGuildRank> onGuildRank = new Type<RecvGuildRank> ();
		public static Type<RecvGuildSeasonRank> onGuildSeasonRank = new Type<RecvGuildSeasonRank>();
		public static Type<RecvGuildAttend, double> onGuildAttend = new Type<RecvGuildAttend, double>();

		public static Type<ERROR_GUILD_CREATE> onGuildCreateFailed = new Type<ERROR_GUILD_CREATE>();
		public static Type<ERROR_GUILD_INFO, int> onGuildInfoFailed = new Type<ERROR_GUILD_INFO, int>();
		public static Type<ERROR_GUILD_JOIN> onGuildJoinFailed = new Type<ERROR_GUILD_JOIN>();
		public static Type<ERROR_GUILD_PROMOTE> onGuildPromoteFailed = new Type<ERROR_GUILD_PROMOTE>();
		public static Type<ERROR_GUILD_EXIT> onGuildExitFailed = new Type<ERROR_GUILD_EXIT>();
		public static Type<ERROR_GUILD_KICK> onGuildKickFailed = new Type<ERROR_GUILD_KICK>();
		public static Type<ERROR_GUILD_CHANGE_INFO> onGuildChangeInfoFailed = new Type<ERROR_GUILD_CHANGE_INFO>();
		public static Type<ERROR_GUILD_RANK> onGuildRankFailed = new Type<ERROR_GUILD_RANK>();
		public static Type<ERROR_GUILD_RANK> onGuildSeasonRankFailed = new Type<ERROR_GUILD_RANK>();


		/// <summary>
		/// Time of the last rewarded guild attendance, kept under the given prefs key with
		/// DateTime.MinValue as its default.
		/// </summary>
		static PrefsDateTime s_dateGuildAttend = new PrefsDateTime ("PREFS_GUILD_ATTEND_TIME", System.DateTime.MinValue);

		#region send req
		public static void ReqGuildList (string argGuildName = "")
		{
			if (!ObnenorSDKManager.CheckSignedIn(true))
				return;

			// An empty name requests the general list; any other name requests a search by that
			// name.
			if (string.IsNullOrEmpty (argGuildName))
			{
				ReqSend (new SendGuildList (cloudID));
			}
			else
			{
				ReqSend (new SendGuildListName (cloudID, argGuildName));
			}
		}

		public static void ReqGuildCreate (string argGuildName, int argGuildMark)
		{
			// Stage progress and money are checked locally before sign-in and the name. The price
			// is charged only in RecvGuildCreate, after the server confirms the guild.
			if (!NUserManager.IsEnoughStageProgress (NCastleSettings.data.guildCreateStage, true, "길드 생성 불가"))
				return;

			if (!NUserManager.HasEnoughMoney (NRewardSettings.data.priceGuildCreate, true))
				return;

			if (!ObnenorSDKManager.CheckSignedIn(true))
				return;

			if (string.IsNullOrEmpty (argGuildName))
			{
				onGuildCreateFailed.Call (ERROR_GUILD_CREATE.INVALID_NAME);
				return;
			}

			ReqSend (new SendGuildCreate (cloudID, argGuildName, argGuildMark));
		}

		/// <summary>
		/// Asks for the caller's own guild. Unlike most requests here it does not check sign-in.
		/// </summary>
		public static void ReqGuildInfo ()
		{
			ReqSend (new SendGuildInfo (cloudID));
		}

		/// <summary>
		/// Returns false when not signed in or when the ID is 0. The caller's own guild ID uses the
		/// untargeted request and any other ID uses the targeted one.
		/// </summary>
		public static bool ReqGuildInfo (int argGuildID)
		{
			if (!ObnenorSDKManager.CheckSignedIn(true))
				return false;
				
			if (argGuildID == 0)
			{
				return false;
			}

			if (argGuildID == s_iGuildID)
			{
				ReqGuildInfo ();
			}
			else
			{
				ReqSend (new SendGuildInfoTarget (cloudID, argGuildID));
			}
			return true;
		}

		public static void ReqGuildJoin (int argGuildID, string argPassword = "")
		{
			if (!ObnenorSDKManager.CheckSignedIn(true))
				return;

			// Rejected locally when already in a guild. A non-empty password selects the password
			// variant of the join.
			if (isGuildMember)
			{
				onGuildJoinFailed.Call (ERROR_GUILD_JOIN.ALREADY_IN_GUILD);
				return;
			}

			if (string.IsNullOrEmpty (argPassword))
			{
				ReqSend (new SendGuildJoin (cloudID, argGuildID));
			}
			else
			{
				ReqSend (new SendGuildJoinPassword (cloudID, argGuildID, argPassword));
			}
		}

		public static void ReqGuildPromote (string argTargetUserID)
		{
			ReqSend (new SendGuildPromote (cloudID, argTargetUserID));
		}

		public static void ReqGuildExit ()
		{
			ReqSend (new SendGuildExit (cloudID));
		}

		public static void ReqGuildKick (string argTargetUserID)
		{
			ReqSend (new SendGuildKick (cloudID, argTargetUserID));
		}

		public static void ReqGuildChangeInfoPW(string argPassword)
		{
			ReqSend(new SendGuildChangeInfoPW(cloudID, argPassword));
		}
		public static void ReqGuildChangeInfoNotice(string argNotice)
		{
			ReqSend(new SendGuildChangeInfoNotice(cloudID, argNotice));
		}
		public static void ReqGuildChangeInfoSkill(string argSkill)
		{
			ReqSend(new SendGuildChangeInfoSkill(cloudID, argSkill));
		}

		public static void ReqGuildRank ()
		{
			if (!ObnenorSDKManager.CheckSignedIn(true))
				return;

			ReqSend (new SendGuildRank (cloudID));
		}

		public static void ReqGuildRank (int argBegin, int argEnd)
		{
			if (!ObnenorSDKManager.CheckSignedIn(true))
				return;
			

			ReqSend (new SendGuildRankRange (cloudID, argBegin, argEnd));
		}

		public static void ReqGuildSeasonRank()
		{
			if (!ObnenorSDKManager.CheckSignedIn(true))
				return;

			ReqSend(new SendGuildSeasonRank(cloudID));
		}

		public static void ReqGuildSeasonRank(int argBegin, int argEnd)
		{
			if (!ObnenorSDKManager.CheckSignedIn(true))
				return;
			

			ReqSend(new SendGuildSeasonRankRange(cloudID, argBegin, argEnd));
		}

		public static void ReqGuildAttend ()
		{
			if (!ObnenorSDKManager.CheckSignedIn(true))
				return;

			// Silently skipped unless HasDayPassed reports a new day since the stored attendance
			// time, measured by TimeManager's local clock.
			if (!s_dateGuildAttend.Value.HasDayPassed (TimeManager.LocalNow))
				return;
			
			ReqSend (new SendGuildAttend (cloudID));
		}
		#endregion

		#region recv forward
		void RecvGuildList (RecvGuildList argMessage)
		{
			if (argMessage == null)
				return;
			
			if (!argMessage.isSuccess)
			{
				onMessageFailed.Call (argMessage);
				return;
			}

			onGuildList.Call (argMessage);
		}

		void RecvGuildCreate (RecvGuildCreate argMessage)
		{
			if (argMessage == null)
				return;

			if (!argMessage.isSuccess)
			{
				// The error text is matched by substring in a fixed order, and anything unmatched
				// is reported as UNKNOWN.
				ERROR_GUILD_CREATE eReason = ERROR_GUILD_CREATE.UNKNOWN;
				if (argMessage.errorMsg.Contains ("need more wave"))
				{
					eReason = ERROR_GUILD_CREATE.NOT_ENOUGH_WAVE;
				}
				else if (argMessage.errorMsg.Contains ("already in guild"))
				{
					eReason = ERROR_GUILD_CREATE.ALREADY_IN_GUILD;
				}
				else if (argMessage.errorMsg.Contains ("duplicate guild name"))
				{
					eReason = ERROR_GUILD_CREATE.DUPLICATE_GUILD_NAME;
				}
				onGuildCreateFailed.Call (eReason);
				return;
			}

			// On success the new guild ID is stored and the creation price is charged before
			// onGuildCreate is called.
			s_iGuildID = argMessage.guildID;

			NUserManager.ApplyPrice (NRewardSettings.data.priceGuildCreate, "길드 생성");

			onGuildCreate.Call (argMessage);
		}

		void RecvGuildInfo (RecvGuildInfo argMessage)
		{
			if (argMessage == null)
				return;

			if (!argMessage.isSuccess)
			{
				ERROR_GUILD_INFO eReason = ERROR_GUILD_INFO.UNKNOWN;
				// A "not guild member" or "no such guild" error about the player's own guild (ID 0
				// or equal to s_iGuildID) counts as having left. Membership is cleared and
				// onGuildExit is called with null instead of reporting a failure. For any other
				// guild, the same errors become failure reasons.
				if (argMessage.errorMsg.Contains ("not guild member"))
				{
					if (argMessage.guildID == 0 || argMessage.guildID == s_iGuildID)
					{
						s_iGuildID = 0;
						onGuildExit.Call (null);
						return;
					}
					else
					{
						eReason = ERROR_GUILD_INFO.NOT_GUILD_MEMBER;
					}
				}
				else if (argMessage.errorMsg.Contains ("no such guild"))
				{
					if (argMessage.guildID == 0 || argMessage.guildID == s_iGuildID)
					{
						s_iGuildID = 0;
						onGuildExit.Call (null);
						return;
					}
					else
					{
						eReason = ERROR_GUILD_INFO.NO_SUCH_GUILD;
					}
				}
				else if (argMessage.errorMsg.Contains ("no guild member"))
				{
					eReason = ERROR_GUILD_INFO.NO_GUILD_MEMBER;
				}
				onGuildInfoFailed.Call (eReason, argMessage.guildID);
				return;
			}

			onGuildInfo.Call (argMessage);
		}

		void RecvGuildJoin (RecvGuildJoin argMessage)
		{
			if (argMessage == null)
				return;

			if (!argMessage.isSuccess)
			{
				ERROR_GUILD_JOIN eReason = ERROR_GUILD_JOIN.UNKNOWN;
				if (argMessage.errorMsg.Contains ("need more wave"))
				{
					eReason = ERROR_GUILD_JOIN.NOT_ENOUGH_WAVE;
				}
				else if (argMessage.errorMsg.Contains ("already in guild"))
				{
					eReason = ERROR_GUILD_JOIN.ALREADY_IN_GUILD;
				}
				else if (argMessage.errorMsg.Contains ("no such guild"))
				{
					eReason = ERROR_GUILD_JOIN.NO_SUCH_GUILD;
				}
				else if (argMessage.errorMsg.Contains ("password not matched"))
				{
					eReason = ERROR_GUILD_JOIN.PASSWORD_NOT_MATCHED;
				}
				else if (argMessage.errorMsg.Contains ("guild member full"))
				{
					eReason = ERROR_GUILD_JOIN.GUILD_MEMBER_FULL;
				}
				onGuildJoinFailed.Call (eReason);
				return;
			}

			s_iGuildID = argMessage.guildID;
			onGuildJoin.Call (argMessage);
		}

		void RecvGuildPromote (RecvGuildPromote argMessage)
		{
			if (argMessage == null)
				return;

			if (!argMessage.isSuccess)
			{
				ERROR_GUILD_PROMOTE eReason = ERROR_GUILD_PROMOTE.UNKNOWN;
				// The target phrase is tested first because "not guild member" is a substring of
				// it and would otherwise match first.
				if (argMessage.errorMsg.Contains ("target not guild member"))
				{
					eReason = ERROR_GUILD_PROMOTE.TARGET_NOT_GUILD_MEMBER;
				}
				else if (argMessage.errorMsg.Contains ("not guild member"))
				{
					eReason = ERROR_GUILD_PROMOTE.NOT_GUILD_MEMBER;
				}
				else if (argMessage.errorMsg.Contains ("target not same guild member"))
				{
					eReason = ERROR_GUILD_PROMOTE.TARGET_NOT_SAME_GUILD_MEMBER;
				}
				else if (argMessage.errorMsg.Contains ("no such guild"))
				{
					eReason = ERROR_GUILD_PROMOTE.NO_SUCH_GUILD;
				}
				else if (argMessage.errorMsg.Contains ("not guild master"))
				{
					eReason = ERROR_GUILD_PROMOTE.NOT_GUILD_MASTER;
				}
				onGuildPromoteFailed.Call (eReason);
				return;
			}

			// A successful promotion also requests fresh info for the player's own guild.
			onGuildPromote.Call (argMessage);
            ReqGuildInfo ();
		}

		void RecvGuildExit (RecvGuildExit argMessage)
		{
			if (argMessage == null)
				return;

			if (!argMessage.isSuccess)
			{
				ERROR_GUILD_EXIT eReason = ERROR_GUILD_EXIT.UNKNOWN;
				if (argMessage.errorMsg.Contains ("not guild member"))
				{
					eReason = ERROR_GUILD_EXIT.NOT_GUILD_MEMBER;
				}
				else if (argMessage.errorMsg.Contains ("no such guild"))
				{
					eReason = ERROR_GUILD_EXIT.NO_SUCH_GUILD;
				}
				else if (argMessage.errorMsg.Contains ("guild master cannot exit guild"))
				{
					eReason = ERROR_GUILD_EXIT.GUILD_MASTER_CANNOT_EXIT_GUILD;
				}
				onGuildExitFailed.Call (eReason);
				return;
			}

			// Leaving clears the stored guild, so isGuildMember turns false before onGuildExit
			// runs.
			s_iGuildID = 0;
			onGuildExit.Call (argMessage);
		}

		void RecvGuildKick (RecvGuildKick argMessage)
		{
			if (argMessage == null)
				return;

			if (!argMessage.isSuccess)
			{
				ERROR_GUILD_KICK eReason = ERROR_GUILD_KICK.UNKNOWN;
				// As in the promote handler, the target phrase must be tested before its "not
				// guild member" substring.
				if (argMessage.errorMsg.Contains ("target not guild member"))
				{
					eReason = ERROR_GUILD_KICK.TARGET_NOT_GUILD_MEMBER;
				}
				else if (argMessage.errorMsg.Contains ("not guild member"))
				{
					eReason = ERROR_GUILD_KICK.NOT_GUILD_MEMBER;
				}
				else if (argMessage.errorMsg.Contains ("target not same guild member"))
				{
					eReason = ERROR_GUILD_KICK.TARGET_NOT_SAME_GUILD_MEMBER;
				}
				else if (argMessage.errorMsg.Contains ("no such guild"))
				{
					eReason = ERROR_GUILD_KICK.NO_SUCH_GUILD;
				}
				else if (argMessage.errorMsg.Contains ("not guild master"))
				{
					eReason = ERROR_GUILD_KICK.NOT_GUILD_MASTER;
				}
				onGuildKickFailed.Call (eReason);
				return;
			}

			// A successful kick also requests fresh info for the player's own guild.
			onGuildKick.Call (argMessage);
			ReqGuildInfo ();
		}

		void RecvGuildChangeInfo (RecvGuildChangeInfo argMessage)
		{
			if (argMessage == null)
				return;

			if (!argMessage.isSuccess)
			{
				ERROR_GUILD_CHANGE_INFO eReason = ERROR_GUILD_CHANGE_INFO.UNKNOWN;
				if (argMessage.errorMsg.Contains ("no update"))
				{
					eReason = ERROR_GUILD_CHANGE_INFO.NO_UPDATE;
				}
				else if (argMessage.errorMsg.Contains ("not guild member"))
				{
					eReason = ERROR_GUILD_CHANGE_INFO.NOT_GUILD_MEMBER;
				}
				else if (argMessage.errorMsg.Contains ("no such guild"))
				{
					eReason = ERROR_GUILD_CHANGE_INFO.NO_SUCH_GUILD;
				}
				else if (argMessage.errorMsg.Contains ("not guild master"))
				{
					eReason = ERROR_GUILD_CHANGE_INFO.NOT_GUILD_MASTER;
				}
				onGuildChangeInfoFailed.Call (eReason);
				return;
			}

			onGuildChangeInfo.Call (argMessage);
		}

		void RecvGuildRank (RecvGuildRank argMessage)
		{
			if (argMessage == null)
				return;

			if (!argMessage.isSuccess)
			{
				ERROR_GUILD_RANK eReason = ERROR_GUILD_RANK.UNKNOWN;
				// Only one error is told apart here; everything else is reported as UNKNOWN.
				if (argMessage.errorMsg.Contains ("not guild member"))
				{
					eReason = ERROR_GUILD_RANK.NOT_GUILD_MEMBER;
				}
				onGuildRankFailed.Call (eReason);
				return;
			}

			onGuildRank.Call (argMessage);
		}

		void RecvGuildSeasonRank(RecvGuildSeasonRank argMessage)
		{
			if (argMessage == null)
				return;

			if (!argMessage.isSuccess)
			{
				ERROR_GUILD_RANK eReason = ERROR_GUILD_RANK.UNKNOWN;
				if (argMessage.errorMsg.Contains("not guild member"))
				{
					eReason = ERROR_GUILD_RANK.NOT_GUILD_MEMBER;
				}
				onGuildSeasonRankFailed.Call(eReason);
				return;
			}

			onGuildSeasonRank.Call(argMessage);
		}

		void RecvGuildAttend (RecvGuildAttend argMessage)
		{
			if (argMessage == null)
				return;

			// A failed attendance reply is dropped without any callback.
			if (!argMessage.isSuccess)
			{
				return;
			}

			// The attendance time is saved whenever the reply reports a guild wave or an
			// attendance count, even if no gold turns out to be due.
			if(argMessage.guildWave != 0 || argMessage.lastAttendNo != 0)
				s_dateGuildAttend.Value = TimeManager.LocalNow;

			int guildLevel = 0;
			GuildLevelData guildLevelData = GuildLevelData.GetLevel(argMessage.guildWave);

			if(guildLevelData != null)
				guildLevel = guildLevelData.level;

			// Gold is 5000 at level 1 plus 500 per further level, multiplied by lastAttendNo.
			// Level 3 with two attendances gives (5000 + 2 × 500) × 2 = 12000. With level 0 (no
			// level data) or a count of zero the gold is 0, and nothing is paid or called.
			double gold = 0;
			if (guildLevel > 0)
				gold = 5000 + (guildLevel - 1) * 500;

			gold *= argMessage.lastAttendNo;

			if(gold <= 0 )
				return;

			NUserManager.AddMoney(CURRENCY.GOLD, gold, "길드출석보상");

			onGuildAttend.Call (argMessage, gold);
		}
		#endregion
		#endregion
	}
}
