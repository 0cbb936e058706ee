/*
 * A FirebaseMailBox subclass holding no mail state of its own: both list properties build a new
 * empty list on every read, and OnDestroy, Start and Update only call the base versions.
 * TextLanguage turns a JSON string holding Korean and English text into the text for a given
 * language.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace ObvaTro
{
	public class		FirebaseCloudMailBox
						: FirebaseMailBox
	{
		//============================================================================
		// Property
		//----------------------------------------------------------------------------
		public		static	List<int>		mailSaves
		{
			// A new list on each read, so items added to the result are not seen by the next read.
			get { return new List<int>(); }
		}
		
		public		static	List<FirebaseMailData>		userMails
		{
			get { return new List<FirebaseMailData>(); }
		}
		
		//============================================================================
		// event
		//----------------------------------------------------------------------------
		
		// while load mail list successfully, this event called.
		public				static	EventEx.Type<List<FirebaseMailData>>	onUserMailList;
		
		public				static	EventEx.Type<FirebaseMailData>			onReceivedMail;
				
		//============================================================================
		// Interface
		//----------------------------------------------------------------------------
		
		static public		void				SaveMails			()
		{
		}

		public static void RequestRecvMail( int newID )
		{
		}
		
		protected			virtual		void		ProcessAttachment(IAttachment newAttachment)
		{
			if ( newAttachment == null )
				return;
		}
		
		protected			override	void		OnDestroy()
		{
			base.OnDestroy();
		}

		protected	virtual		void	Awake()
		{
		}

		protected			override		void		Start()
		{
			base.Start();
		}
		
		protected			override		void		Update()
		{
			base.Update();
		}
	}

	internal struct TextLanguage
	{
		public string kor;
		public string eng;

		public string GetText( StringLocalizer.LANGUAGE argLanguage )
		{
			// KOREAN gets kor; every other language value gets eng.
			switch ( argLanguage )
			{
				case StringLocalizer.LANGUAGE.KOREAN:
					return kor;
			}

			return eng;
		}

		public static string GetText( StringLocalizer.LANGUAGE argLang, string argText )
		{
			try
			{
				// Plain text such as Hello is not JSON, so FromJson throws and the catch returns
				// the text unchanged.
				TextLanguage dicText = JsonUtility.FromJson<TextLanguage>( argText );
				return dicText.GetText( argLang );
			}
			catch
			{
				return argText;
			}
		}
	}
}
