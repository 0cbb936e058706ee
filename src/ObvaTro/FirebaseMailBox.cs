/*
 * Declares a static event carrying a sequence of mail items, plus the key names and comma
 * delimiter for stored mail ID lists; the refresh method and the Unity lifecycle hooks have empty
 * bodies.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using static ObvaTro.EventEx;

namespace ObvaTro
{
	public class FirebaseMailBox : MonoBehaviour {

		public static Type<IEnumerable<FirebaseMailData>> onFirebaseMailList = new Type< IEnumerable<FirebaseMailData>>();

		public const string KEY_MAIL_ID_PREFIX = "MAIL_ID_";
		public const string KEY_MAIL_ID_LIST = "MAIL_ID_LIST";
		private static readonly char[] DELIMETER_MAIL_ID_LIST = { ',' };

		public static void RefreshMailBox()
		{
		}

		protected virtual void OnDestroy()
		{
		}


		protected virtual void Start()
		{
		}

		protected virtual void Update()
		{
		}
	}
}
