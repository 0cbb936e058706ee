/*
 * Pools the AudioSources on this object and its children so several effects can play at once. A
 * free source is taken first from a wait stack, otherwise from any idle source in the play list; a
 * play delegate starts the sound and decides whether the source is kept or returned to the stack.
 * Switching the group off stops every listed source, moves them all onto the stack and deactivates
 * the GameObject. Awake starts from that off state before the saved setting is applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace ObvaTro
{
	public class SoundObjectGroup : SoundObjectBase
	{
		/// <summary>
		/// Sources stopped when the group was switched off, waiting to be reused.
		/// </summary>
		private Stack<AudioSource>	m_stackWaitAudios	= new Stack<AudioSource>();
		/// <summary>
		/// Sources that have been handed out; an entry here is reused once it is no longer playing.
		/// </summary>
		private List<AudioSource>	m_lstPlayAudios 	= new List<AudioSource>();

		/// <summary>
		/// Returns null when there is no delegate, the object is inactive, or no source is free.
		/// </summary>
		private AudioSource PlayAudio( Func<AudioSource, bool> argPlay )
		{
			if( argPlay == null || !this.gameObject.activeSelf ) return null;

			bool bPush					= false;
			AudioSource	audioSource		= null;
			// A popped source is marked so that it joins the play list after a successful start.
			if( m_stackWaitAudios.Count > 0 )
			{
				audioSource = m_stackWaitAudios.Pop();
				bPush		= true;
			}
			else
			{
				// The first idle source wins; null entries and sources still playing are skipped.
				foreach( var current in m_lstPlayAudios )
				{
					if( current == null || current.isPlaying )	continue;

					audioSource = current;
					break;
				}
			}

			if( audioSource != null )
			{
				// If the delegate returns false, the source goes onto the wait stack instead of
				// the play list.
				if( argPlay( audioSource ) )
				{
					if( bPush )	m_lstPlayAudios.Add( audioSource );
					return audioSource;
				}
				else
					m_stackWaitAudios.Push( audioSource );
			}

			return null;
		}

		/// <summary>
		/// Each public method wraps its private overload in a delegate, so PlayAudio picks the
		/// source and the overload starts it.
		/// </summary>
		public AudioSource PlayDelayed( AudioClip audioClip, float argDelay ) { return PlayAudio( (argSource)=>{ return PlayDelayed( argSource, audioClip, argDelay ); } ); }
		public AudioSource PlayOnce( AudioClip audioClip ) { return PlayAudio( (argSource)=>{ return PlayOnce( argSource, audioClip ); } ); }
		public AudioSource PlayOnce( AudioClip audioClip, float fVolume ) { return PlayAudio( (argSource)=>{ return PlayOnce( argSource, audioClip, fVolume ); } ); }
		public AudioSource PlayLoop( AudioClip audioClip ) { return PlayAudio( (argSource)=>{ return PlayLoop( argSource, audioClip ); } ); }
		public AudioSource PlayLoop( AudioClip audioClip, float fVolume ) { return PlayAudio( (argSource)=>{ return PlayLoop( argSource, audioClip, fVolume ); } ); }







		private void SetEnable( AudioSource argAudio, bool argEnable )
		{
			if( argAudio == null ) return;
			argAudio.enabled	= argEnable;
		}

		private void Play( AudioSource argAudio )
		{
			if( argAudio == null ) return;
			argAudio.Play();
		}
		/// <summary>
		/// Assigns the clip, turns looping off and schedules playback; returning false on a missing
		/// clip or source tells PlayAudio to release the source.
		/// </summary>
		private bool PlayDelayed( AudioSource argAudio, AudioClip audioClip, float argDelay )
		{
			if( audioClip == null ) return false;
			if( argAudio == null )
			{
				DebugEmpty.LogErrorFormat( "SoundObjectGroup.PlayDelayed( null, {0}, {1} ) is failed. no AudioSource!", audioClip.name, argDelay );
				return false;
			}

			argAudio.clip = audioClip;
			argAudio.loop = false;
			argAudio.PlayDelayed( argDelay );

			return true;
		}

		private bool PlayOnce( AudioSource argAudio, AudioClip audioClip )
		{
			if( audioClip == null ) return false;
			if( argAudio == null )
			{
				DebugEmpty.LogErrorFormat( "SoundObjectGroup.PlayDelayed( null, {0} ) is failed. no AudioSource!", audioClip.name );
				return false;
			}

			argAudio.loop = false;
			argAudio.PlayOneShot( audioClip );

			return true;
		}
		private bool PlayOnce( AudioSource argAudio, AudioClip audioClip, float fVolume )
		{
			if( audioClip == null ) return false;
			if( argAudio == null )
			{
				DebugEmpty.LogErrorFormat( "SoundObjectGroup.PlayOnce( null, {0}, {1} ) is failed. no AudioSource!", audioClip.name, fVolume );
				return false;
			}
			
			argAudio.pitch	= 1.0f;
			argAudio.loop	= false;
			argAudio.PlayOneShot( audioClip, fVolume );

			return true;
		}
		private bool PlayLoop( AudioSource argAudio, AudioClip audioClip )
		{
			if( audioClip == null ) return false;
			if( argAudio == null )
			{
				DebugEmpty.LogErrorFormat( "SoundObjectGroup.PlayLoop( null, {0} ) is failed. no AudioSource!", audioClip.name );
				return false;
			}

			argAudio.clip = audioClip;
			argAudio.pitch= 1.0f;
			argAudio.loop = true;
			argAudio.Play();

			return true;
		}
		private bool PlayLoop( AudioSource argAudio,  AudioClip audioClip, float fVolume )
		{
			if( audioClip == null ) return false;
			if( argAudio == null )
			{
				DebugEmpty.LogErrorFormat( "SoundObjectGroup.PlayLoop( null, {0}, {1} ) is failed. no AudioSource!", audioClip.name, fVolume );
				return false;
			}

			argAudio.clip = audioClip;
			argAudio.volume = fVolume;
			argAudio.pitch= 1.0f;
			argAudio.loop = true;
			argAudio.Play();

			return true;
		}
		
		private void Stop( AudioSource argAudio )
		{
			if( argAudio == null ) return;

			argAudio.Stop();
			argAudio.clip = null;
			argAudio.pitch= 1.0f;
		}
		
		private void Pause( AudioSource argAudio )
		{
			if( argAudio == null ) return;

			argAudio.Pause();
		}
		
		private void UnPause( AudioSource argAudio )
		{
			if( argAudio == null ) return;

			argAudio.UnPause();
		}
		
		
		protected override void OnToggleSound( bool bOn )
		{
			// Stopping clears each source's clip, and the list is emptied so the next plays draw
			// from the stack.
			if( !bOn )
			{
				foreach( var current in m_lstPlayAudios )
				{
					Stop( current );
					m_stackWaitAudios.Push( current );
				}
				m_lstPlayAudios.Clear();
			}

			// While the object is inactive, PlayAudio refuses every request.
			this.gameObject.SetActive( bOn );
		}
		
		protected override void Awake()
		{
			// Fills the play list with every AudioSource on this object and its children, then
			// switches the group off so all of them are stopped and stacked; base.Awake then
			// applies the saved setting and reactivates the group if it is on.
			GetComponentsInChildren( m_lstPlayAudios );
			OnToggleSound( false );

			base.Awake();
		}
	}
}
