/*
 * Wraps a single AudioSource for music or one-off effects, exposing its clip, volume, pitch and
 * enabled state. Through SoundObjectBase, the saved on/off setting of its type enables or disables
 * the source.
 */
using UnityEngine;


namespace ObvaTro
{
	[RequireComponent( typeof(AudioSource) )]
	public class SoundObject : SoundObjectBase
	{
		private AudioSource m_audioSource;

		public AudioClip clip 
		{
			get{ return m_audioSource.clip; }
		}
		
		public bool isPlaying 
		{
			get{ return m_audioSource.isPlaying; }
		}


		public float volume 
		{
			get { return m_audioSource.volume; }
			set { m_audioSource.volume = value; }
		}
		
		public float pitch
		{
			get { return m_audioSource.pitch; }
			set { m_audioSource.pitch = value; }
		}
		
		public bool active
		{
			get { return m_audioSource.enabled; }
			set { m_audioSource.enabled = value; }
		}
		
		
		public void Play()
		{
			m_audioSource.Play();
		}		
		public void PlayDelayed( AudioClip audioClip, float argDelay )
		{
			m_audioSource.clip = audioClip;
			m_audioSource.PlayDelayed( argDelay );
		}

		/// <summary>
		/// PlayOneShot leaves the assigned clip alone and lets clips overlap on this source.
		/// </summary>
		public void PlayOnce( AudioClip audioClip )
		{
			if( audioClip == null ) return;

			m_audioSource.loop = false;
			m_audioSource.PlayOneShot( audioClip );
		}
		public void PlayOnce( AudioClip audioClip, float fVolume )
		{
			if( audioClip == null ) return;

			m_audioSource.pitch	= 1.0f;
			m_audioSource.loop	= false;
			m_audioSource.PlayOneShot( audioClip, fVolume );
		}
		public void PlayLoop( AudioClip audioClip )
		{
			if( audioClip == null ) return;

			m_audioSource.clip = audioClip;
			m_audioSource.pitch= 1.0f;
			m_audioSource.loop = true;
			m_audioSource.Play();
		}
		public void PlayLoop( AudioClip audioClip, float fVolume )
		{
			if( audioClip == null ) return;

			m_audioSource.clip = audioClip;
			m_audioSource.volume = fVolume;
			m_audioSource.pitch= 1.0f;
			m_audioSource.loop = true;
			m_audioSource.Play();
		}
		
		/// <summary>
		/// Clears the clip and resets pitch so the next Play starts from a clean state.
		/// </summary>
		public void Stop()
		{
			m_audioSource.Stop();
			m_audioSource.clip = null;
			m_audioSource.pitch= 1.0f;
		}
		
		public void Pause()
		{
			m_audioSource.Pause();
		}
		
		public void UnPause()
		{
			m_audioSource.UnPause();
		}
		
		
		/// <summary>
		/// Disabling the AudioSource stops its playback, so when music is switched back on and was
		/// looping, it is started again.
		/// </summary>
		protected override void OnToggleSound( bool bOn )
		{
			this.active = bOn;

			if( bOn && m_eType == TYPE.MUSIC && m_audioSource.loop )
				m_audioSource.Play();
		}
		
		protected override void OnDestroy()
		{ base.OnDestroy();
		}
		
		/// <summary>
		/// The AudioSource must be fetched before base.Awake, because that call applies the saved
		/// setting through OnToggleSound, which uses it.
		/// </summary>
		protected override void Awake()
		{
			m_audioSource = this.GetComponent<AudioSource>();

			base.Awake();
		}
	}
}
