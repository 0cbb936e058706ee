/*
 * Central audio entry point built on a singleton: one SoundObject plays looping music, another
 * plays one-shot effects, and a SoundObjectGroup plays effects that may overlap. The static Req
 * methods first check that an instance exists, and the string-based ones also that the SOUNDS
 * setting is on. A path is turned into a clip through the static onLoadEffectAudioClip, which
 * Start fills with LoadEffectAudioClip and OnDestroy clears; the base loader returns null, so a
 * subclass must override it for path-based playback to produce sound.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ObvaTro
{
	public class SoundManager : MonoSingleton<SoundManager>
	{
		[SerializeField]
		private SoundObject m_soundMusic = null;

		[SerializeField]
		private SoundObject m_soundEffect = null;

		[SerializeField]
		private AudioClip m_audioFxOpen;

		[SerializeField]
		private AudioClip m_audioFxClose;

		[SerializeField]
		private float m_fVolumeBgm = 1f;
		
		[SerializeField]
		private float	m_fMinAudioDistance;

		[SerializeField]
		private float	m_fMaxAudioDistance;

		[SerializeField]
		private SoundObjectGroup m_soundEffectGroup = null;

		/// <summary>
		/// Static so the static Req methods can reach the loader registered by the live instance.
		/// </summary>
		private static EventEx.TypeCheck<AudioClip, string> onLoadEffectAudioClip;


		public void PlayMusic(AudioClip argClip)
		{
			// Skipped when the music object is missing or its AudioSource is disabled, which is
			// the state while music is switched off.
			if(m_soundMusic == null || !m_soundMusic.active) return;
			m_soundMusic.PlayLoop( argClip, m_fVolumeBgm );
		}
		public SoundObject PlayEffect( AudioClip argClip )
		{
			if(m_soundEffect == null || !m_soundEffect.active) return null;
			m_soundEffect.PlayOnce( argClip );
			// Returns the single shared effect SoundObject, not a new source; other effects play
			// through the same one.
			return m_soundEffect;
		}
		public void PlayEffectDelayed( AudioClip argClip, float argDelay )
		{
			if( m_soundEffect == null || !m_soundEffect.active ) return;
			m_soundEffect.PlayDelayed( argClip, argDelay );
		}

		public void PlayEffectOpen()	{ PlayEffect( m_audioFxOpen );	}
		public void PlayEffectClose()	{ PlayEffect( m_audioFxClose ); }

		public static void ReqPlayMusic( AudioClip argClip ) { if( Instance == null ) return; Instance.PlayMusic( argClip ); }
		public static void ReqPlayEffect( AudioClip argClip ) { if( Instance == null ) return; Instance.PlayEffect( argClip ); }


		protected virtual void OnDestroy()
		{
			onLoadEffectAudioClip.Delete( LoadEffectAudioClip );
		}

		protected virtual void Start()
		{
			onLoadEffectAudioClip.Set( LoadEffectAudioClip );
		}

		/// <summary>
		/// Unlike PlayEffect, returns the pooled AudioSource that was chosen, or null when the
		/// group is missing, switched off or has no free source.
		/// </summary>
		public AudioSource PlayEffectGroup( AudioClip argClip )
		{
			if( m_soundEffectGroup == null ) return null;

			return m_soundEffectGroup.PlayOnce( argClip );
		}

		public AudioSource PlayEffectGroupDistance(AudioClip argClip, float argDistance )
		{
			if( m_soundEffectGroup == null ) return null;

			return m_soundEffectGroup.PlayOnce( argClip, GetVolume(argDistance) );
		}

		public AudioSource PlayEffectGroupDelayed( AudioClip argClip, float argDelay )
		{
			if( m_soundEffectGroup == null ) return null;
			return m_soundEffectGroup.PlayDelayed( argClip, argDelay );
		}

		/// <summary>
		/// Maps distance linearly onto volume between the two serialized bounds: with min 2 and max
		/// 10, distance 6 gives 1 - 4/8 = 0.5, anything up to 2 gives 1 and anything past 10 gives
		/// 0.
		/// </summary>
		public float GetVolume( float argDistance )
		{
			float fDistance 	= Mathf.Clamp( argDistance, m_fMinAudioDistance, m_fMaxAudioDistance );
			float fVolume 		= 1.0f - (fDistance - m_fMinAudioDistance) / (m_fMaxAudioDistance - m_fMinAudioDistance);

			return fVolume;
		}

		/// <summary>
		/// Returns no clip here; a subclass overrides this to load clips by path.
		/// </summary>
		protected virtual AudioClip LoadEffectAudioClip( string argPath )
		{
			return null;
		}

		public static void ReqPlayEffect( string argClipPath )
		{
			// Checks the saved SOUNDS setting first, so no clip is loaded while effects are muted.
			if( !SoundObjectBase.IsOn( SoundObjectBase.TYPE.SOUNDS ) ) return;

			if( Instance == null ) return;
			if( string.IsNullOrEmpty( argClipPath ) ) return;

			AudioClip clip	= onLoadEffectAudioClip.Call( argClipPath );
			if( clip == null && clip == null ) return;

			Instance.PlayEffect( clip );
		}

		public static AudioSource ReqPlayEffectGroup( string argClipPath )
		{
			if( !SoundObjectBase.IsOn( SoundObjectBase.TYPE.SOUNDS ) ) return null;

			if( Instance == null ) return null;
			if( string.IsNullOrEmpty( argClipPath ) ) return null;

			AudioClip clip	= onLoadEffectAudioClip.Call( argClipPath );
			if( clip == null && clip == null ) return null;

			return Instance.PlayEffectGroup( clip );
		}

		public static AudioSource ReqPlayEffectGroupDistance( string argClipPath, float argDistance )
		{
			if( !SoundObjectBase.IsOn( SoundObjectBase.TYPE.SOUNDS ) ) return null;
			if( Instance == null ) return null;
			if( string.IsNullOrEmpty( argClipPath ) ) return null;

			AudioClip clip	= onLoadEffectAudioClip.Call( argClipPath );
			if( clip == null && clip == null ) return null;

			return Instance.PlayEffectGroupDistance( clip, argDistance );
		}
	}
}
