/*
 * Loads a ScriptableObject settings asset of type T from Resources; when none is found it stores a
 * blank instance, logs an error and returns false, so s_settings is set after either outcome.
 */
using UnityEngine;

namespace ObvaTro
{
	public abstract class TemplateSettings<T> : ScriptableObject where T : TemplateSettings<T>
	{
		protected static T		s_settings;

		public static bool LoadSettings( string argPath )
		{
			s_settings		= Resources.Load<T>( argPath );

			if( s_settings == null )
			{
				s_settings	= CreateInstance<T>();
				DebugEmpty.LogErrorFormat( "TemplateSettings<{0}>.LoadSettings({1}) is failed", typeof(T).Name, argPath );
				return false;
			}

			return true;
		}
	}
}
