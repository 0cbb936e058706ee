/*
 * Holds one persisted on/off setting per sound TYPE and lets sound objects follow it. A static
 * constructor builds a Setting for each enum name and stores it at the index of that enum value,
 * so Get maps a TYPE straight to its entry. Each Setting keeps its state in PlayerPrefs under the
 * type name and notifies subscribers through onToggle. Subclasses apply the current state in
 * Awake, subscribe, and unsubscribe in OnDestroy.
 */
using System;

using UnityEngine;


namespace ObvaTro
{
	public abstract class SoundObjectBase : RegisteredMonoBehaviour
	{
		public enum TYPE { NONE = 0, MUSIC, SOUNDS }
		
		[SerializeField]
		private string			m_szName = string.Empty;
		
		[SerializeField]
		protected TYPE			m_eType = TYPE.SOUNDS;
		
		public override string		BehaviourKey{ get{ return m_szName; } }
		
		private Setting m_setting;
		
		public class Setting
		{
			public EventEx.Type<bool> onToggle;
			public string typeName {get;private set;}
			
			public bool isOn
			{
				// A missing key reads as 1, so every type starts switched on.
				get { return PlayerPrefs.GetInt( typeName, 1 ) > 0 ? true : false; }
				set 
				{
					// Saves and notifies only on an actual change; setting the same value again
					// does nothing.
					if( isOn == value ) return;
					PlayerPrefs.SetInt( typeName, value ? 1 : 0 ); 
					onToggle.Call( value );
				}
			}
			
			/// <summary>
			/// Notifies subscribers without saving, so RestoreSetting can later bring back the
			/// stored value.
			/// </summary>
			public void ManualSetting( bool argIsOn )
			{
				onToggle.Call( argIsOn );
			}
			
			public void RestoreSetting()
			{
				onToggle.Call( isOn );
			}
			public Setting( string newName )
			{
				typeName = newName;
			}
		}
		
		private static Setting[] s_settings;
		
		static SoundObjectBase()
		{
			var arrNames= Enum.GetNames( typeof(TYPE) );
			s_settings	= new Setting[arrNames.Length];
			for( int i=0; i<arrNames.Length; ++i ) s_settings[i] = new Setting( arrNames[i] );
		}

		public static Setting Get( TYPE eType )
		{
			int index = (int)eType;
			// Out-of-range values return null, and callers such as IsOn treat that as off.
			if( index < 0 || index >= s_settings.Length ) return null;
			
			return s_settings[ index ];
		}
		
		public static void SetOn( TYPE eType, bool bOn ) { Setting sett = Get( eType ); if( sett == null ) return; sett.isOn = bOn; }
		public static bool IsOn( TYPE eType ){ Setting sett = Get( eType ); if( sett == null ) return false; return sett.isOn; }
		
		
		public static void ManualSetting( bool argIsOn )
		{
			if( s_settings == null ) return;
			
			for( int i=0; i < s_settings.Length; ++i )
			{
				if( s_settings[i] == null ) continue;
				s_settings[i].ManualSetting( argIsOn );
			}
		}
		
		public static void RestoreSetting()
		{
			if( s_settings == null ) return;
			
			for( int i=0; i < s_settings.Length; ++i )
			{
				if( s_settings[i] == null ) continue;
				s_settings[i].RestoreSetting();
			}
		}



		public static void AddObserver( TYPE eType, EventEx.On<bool> onToggleSound )
		{
			Setting sett = Get( eType );
			if( sett != null ) sett.onToggle.Add( onToggleSound );
		}
		
		public static void DelObserver( TYPE eType, EventEx.On<bool> onToggleSound )
		{
			Setting sett = Get( eType );
			if( sett != null ) sett.onToggle.Delete( onToggleSound );
		}
		
		protected abstract void OnToggleSound( bool bOn );
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			if( m_setting != null ) m_setting.onToggle.Delete( OnToggleSound );
		}

		protected override void Awake()
		{
			base.Awake();
			
			m_setting = Get( m_eType );
			if( m_setting != null )
			{
				// The current state is pushed once before subscribing, since subscribers only hear
				// about later changes.
				OnToggleSound( m_setting.isOn );
				
				m_setting.onToggle.Add( OnToggleSound );
			}
		}
	}
}
