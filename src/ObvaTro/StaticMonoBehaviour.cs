/*
 * Keeps one static instance per derived type T, set in Awake and cleared in OnDestroy only by that
 * same object. A second Awake logs an error and, unless overwriteInstance is overridden to return
 * false, replaces the stored instance.
 */
using UnityEngine;


namespace ObvaTro
{
	public class StaticMonoBehaviour<T> : CachedMonoBehaviour where T : StaticMonoBehaviour<T>
	{
		public static T instance { get { return currentInstance; } }
		public static TDerived GetInstance<TDerived>() where TDerived : T { return currentInstance as TDerived; }



		protected virtual bool overwriteInstance { get { return true; } }
		private static T currentInstance;

		protected virtual void Awake()
		{
			if( currentInstance != null )
			{
				DebugEmpty.LogErrorFormat( "StaticMonoBehaviour<{0}> is already exist!!", typeof(T) );
				if( !overwriteInstance ) return;
			}

			currentInstance = this as T;
		}

		protected virtual void OnDestroy()
		{
			if( currentInstance == this ) currentInstance = null;
		}
	}
}
