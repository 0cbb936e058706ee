/*
 * Defines serializable records for notices, coupons and mail, each answering time-window questions
 * against a caller-supplied current time, plus MonoBehaviour hosts that expose static events and
 * lookups. Notices order by their start date, coupons are usable inside an inclusive start-to-end
 * window, and mail expires a set number of hours after it is sent. Localized titles and bodies are
 * looked up on every property read using the current language, so they follow language changes
 * without reloading. The config lookups and checks shown here return their default argument or a
 * fixed result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

namespace ObvaTro
{
	[Serializable]
	public class			FirebaseNoticeData
							: IComparable<FirebaseNoticeData>
	{
		[SerializeField]			bool							m_bRepeat;
		/// <summary>
		/// The MinValue start and MaxValue expiry defaults make a notice with no dates active at
		/// once and never expired.
		/// </summary>
		[SerializeField]			DateTimeExtensions.JsonData		m_dateStart = DateTime.MinValue;
		[SerializeField]			string							m_szTitle = string.Empty;
		[SerializeField]			string							m_szBody = string.Empty;
		[SerializeField]			DateTimeExtensions.JsonData		m_dateExpire = DateTime.MaxValue;
		
		public		long			ID
		{
			// The stored long of the start date doubles as the notice ID. Two notices starting at
			// the same moment therefore share an ID and compare equal.
			get { return m_dateStart.value; }
		}
		
		public		System.DateTime	startTime
		{
			get { return m_dateStart; }
		}
		
		public		string			title
		{
			get
			{
				return TextLanguage.GetText( StringLocalizer.currentLanguage, m_szTitle );
			}
		}

		public		string			body
		{
			get
			{
				return TextLanguage.GetText( StringLocalizer.currentLanguage, m_szBody );
			}
		}

		public		bool			isRepeat
		{
			get { return m_bRepeat; }
		}

		public		System.DateTime	expireTime
		{
			get { return m_dateExpire; }
		}

		public		bool			IsExpired ( System.DateTime curTime )
		{
			// The comparison is strictly after, so a notice is still live at exactly its expiry
			// time; with the MaxValue default it never expires.
			return curTime > expireTime;
		}

		public		bool			IsReserved ( System.DateTime curTime )
		{
			// The comparison is strictly later, so a notice whose start equals the current time is
			// no longer reserved.
			return startTime > curTime;
		}	
		
		public		bool			IsChecked ( System.DateTime curTime )
		{
			// Repeating notices never count as checked. A one-off notice counts as checked from
			// its start time onward, inclusive.
			if ( isRepeat )
				return false;
			
			return curTime >= startTime;
		}
		
		public		int				CompareTo( FirebaseNoticeData argNotice )
		{
			// A null argument ranks below any notice, following the IComparable convention.
			if ( argNotice == null )	return 1;
			return ID.CompareTo( argNotice.ID );
		}
	}

    public class FirebaseConfig
                    : MonoBehaviour
    {
        //============================================================================
        // constants
        //----------------------------------------------------------------------------
        public const string   KEY_NOTICE_ID_PREFIX          = "NOTICE_ID_";
        public const string   KEY_NOTICE_ID_LIST            = "NOTICE_ID_LIST";

		//============================================================================
		// events
		//----------------------------------------------------------------------------

		// 서버 config와 클라이언트 버전이 일치하지 않을 때 호출
		public	static		EventEx.Type							onInvalidClientVersion;

        // 블랙리스트에 등록된 유저가 앱을 실행할 때 호출
        public  static      EventEx.Type							onBlackListUser;
        
        // 지원하는 언어의 빌드 버전이 아닐 때 호출
        public	static		EventEx.Type							onInvalidBuild;

		public				static		EventEx.Type<List<FirebaseNoticeData>>	onFirebaseNoticeList;

		// 레파지토리 초기화가 완료 된 시점
		public static EventEx.Value<bool> isInitialized = new EventEx.Value<bool>(false);

        //============================================================================
        // 기본 인터페이스
        //----------------------------------------------------------------------------
        public      static      void                                Initialize (Dictionary<string,System.Object> defaultConfigs)
        {
        }

		/// <summary>
		/// This lookup and the typed lookups below all ignore the key and return the supplied
		/// default, so callers always get their fallback value.
		/// </summary>
		public		static		T		GetValue<T>(string key, T defaultValue = default(T))
		{
			return defaultValue;
		}
        
		public		static		string	GetString(string key, string defaultValue = "")
		{
			return defaultValue;
		}
		
		public		static		long	GetLong(string key, long defaultValue = 0)
		{
			return defaultValue;
		}
		
		public		static		double	GetDouble(string key, double defaultValue = 0)
		{
			return defaultValue;
		}
		
		public		static		int		GetInt(string key, int defaultValue = 0)
		{
			return defaultValue;
		}
		
		public		static		float	GetFloat(string key, float defaultValue = 0)
		{
			return defaultValue;
		}

		/// <summary>
		/// These checks return fixed results: the version check passes, no user is blacklisted, no
		/// notice is queued and the build counts as valid.
		/// </summary>
		public		static		bool 	CheckClientVersion()
		{   
		   return true;
		}   
		   
		
		public		static		bool					IsBlackList ( string argUserID, bool argNotice = false )
		{
			return false;
		}
			
        public      static      void                                RefreshNoticeBoard()
        {
        }

        public      static      FirebaseNoticeData                   PopNextNotice()
        {
            return null;
        }

		/// <summary>
		/// Unlike its neighbours, this check is an instance method, so calling it needs a
		/// FirebaseConfig component.
		/// </summary>
		public 		bool 				IsValidBuild()
		{    
		   return true;
		}      
		    
        public      static      bool                                    IsInvalidBuild(bool argNotice = false)
        {    
            return false;
        }         
    }

    [Serializable]
	public class		FirebaseCouponData
	{
		//============================================================================
		// property
		//----------------------------------------------------------------------------
		[Serializable]
		public		class		AttachmentData
					: IAttachment
		{
			[SerializeField]		string		m_szKey = string.Empty;
			[SerializeField]		string		m_szValue = string.Empty;
			
			public		string		key
			{
				get { return m_szKey; }
			}
			
			public		string		value
			{
				get { return m_szValue; }
			}
		}

		/// <summary>
		/// This list has no initializer, and the attachments property hands out this same instance,
		/// so edits made through it change the coupon.
		/// </summary>
		[SerializeField]		List<AttachmentData>	m_lstAttachments;
		[SerializeField]		string					m_szID = string.Empty;
		[SerializeField]		string					m_szName = string.Empty;
		[SerializeField]		string					m_szTargetUserID = string.Empty;
		[SerializeField]		DateTimeExtensions.JsonData		m_dateStart = DateTime.MinValue;
		[SerializeField]		DateTimeExtensions.JsonData		m_dateEnd = DateTime.MaxValue;

		public		string					ID
		{
			get { return m_szID; }
		}
		
		public		string					name
		{
			get { return m_szName; }
		}
		
		public		string					targetUserID
		{
			get { return m_szTargetUserID; }
		}
		
		public		System.DateTime			startTime
		{
			get { return m_dateStart; }
		}

		public		System.DateTime			endTime
		{
			get { return m_dateEnd; }
		}
		
		public		List<AttachmentData>	attachments
		{
			get { return m_lstAttachments; }
		}
			
		/// <summary>
		/// Both bounds are inclusive, so a coupon is usable at exactly its start or end time. With
		/// the MinValue and MaxValue defaults it is always usable.
		/// </summary>
		public		bool		IsAvailable( System.DateTime curTime )
		{
			if ( curTime < startTime || curTime > endTime )
				return false;
			return true;
		}
		
	}
	
	public class		FirebaseCouponBox
						: MonoBehaviour
	{
		//============================================================================
		// constants
		//----------------------------------------------------------------------------
		public const string		KEY_COUPON_ID_PREFIX	= "COUPON_ID_";
		
		//============================================================================
		// event
		//----------------------------------------------------------------------------
		public		static 		EventEx.Type<FirebaseCouponData>	onFirebaseCouponRewarded;

		public		static		EventEx.Type<string, ERROR>			onCouponFailed;
		
		//============================================================================
		// types
		//----------------------------------------------------------------------------
		public		enum		ERROR
		{
			NOT_INITIALIZED,
			NOT_EXIST,
			EXPIRED,
			REWARDED,
			REWARDED_GROUP
		}
		
		public		static		void				RequestCouponReward ( string newCouponID )
		{
		}
			
		
		protected			virtual		void			ProcessAttachment(IAttachment newAttachment)
		{
			// Null attachments are ignored before any further handling.
			if ( newAttachment == null )
				return;
		}
		
		protected			virtual		void	OnDestroy()
		{
		}

		protected	virtual		void	Awake()
		{
		}
	}
	
	[Serializable]
	public class		FirebaseMailData
						:IMailData
	{
		[SerializeField]			int				m_iID;
		[SerializeField]			MAIL_TYPE		m_eType;
		[SerializeField]			string			m_szTitle = string.Empty;
		[SerializeField]			string			m_szBody = string.Empty;
		[SerializeField]			string			m_szTargetUserID = string.Empty;
		/// <summary>
		/// The MaxValue default keeps an undated mail reserved (IsReserved returns true) and also
		/// makes expireTime return MaxValue.
		/// </summary>
		[SerializeField]			DateTimeExtensions.JsonData		m_dateSendMail = DateTime.MaxValue;
		[SerializeField]			int				m_iExpireHours;
		
		//============================================================================
		// Attachment types
		//----------------------------------------------------------------------------
		[Serializable]
		public		class		AttachmentData
					: IAttachment
		{
			[SerializeField]		string		m_szKey = string.Empty;
			[SerializeField]		string		m_szValue = string.Empty;
			
			public		string		key
			{
				get { return m_szKey; }
			}
			
			public		string		value
			{
				get { return m_szValue; }
			}
		}
		[SerializeField]		List<AttachmentData>	m_lstAttachments;
		
		//============================================================================
		// IMailData implementation
		//----------------------------------------------------------------------------
		public				int						ID
		{
			get { return m_iID; }
		}
		
		public				MAIL_TYPE				type
		{
			get { return m_eType; }
		}
		
		public				string					title
		{
			get
			{
				return TextLanguage.GetText( StringLocalizer.currentLanguage, m_szTitle );
			}
		}

		public				string					body
		{
			get
			{
				return TextLanguage.GetText( StringLocalizer.currentLanguage, m_szBody );
			}
		}

		public 				string					targetUserID
		{
			get { return m_szTargetUserID; }
		}
		
		public				System.DateTime			sendTime
		{
			get { return m_dateSendMail; }
		}
		
		public				int						expireHours
		{
			get { return m_iExpireHours; }
		}
		
		public				IEnumerable<IAttachment>	attachments
		{
			// Cast wraps the list lazily without copying it. A null list makes Cast throw
			// ArgumentNullException when this property is read.
			get { return m_lstAttachments.Cast<IAttachment>(); }
		}
		
		public				List<AttachmentData>		attachmentData
		{
			get { return m_lstAttachments; }
		}

		public				System.DateTime			expireTime
		{
			get
			{
				// Zero or negative hours mean the mail never expires.
				if ( expireHours > 0 )
				{
					// This guards AddHours against going past DateTime.MaxValue, which would
					// throw. Example: a mail sent at 10:00 with 48 hours expires two days later at
					// 10:00. A mail sent at MaxValue has 0 hours of span left, so MaxValue is
					// returned.
					if ( expireHours <= ( ( DateTime.MaxValue - sendTime ).TotalHours) )
					{
						return sendTime.AddHours( expireHours );
					}
				}
				return DateTime.MaxValue;
			}
		}
		
		//============================================================================
		// Interface
		//----------------------------------------------------------------------------
		public				bool		IsExpired ( System.DateTime curTime )
		{
			// 현재 시간이 만료시간보다 미래라면
			return curTime > expireTime;
		}
		
		public				bool		IsReserved ( System.DateTime curTime )
		{
			// 서버의 시간보다 작음 -> 메일 보낸시간이 지금보다 미래라면
			return sendTime > curTime;
		}
	}
}
