using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The audio sources on this object: hands out one that is not playing for each new sound, and
/// adds a source when all are busy, so sounds overlap instead of cutting each other off.
/// </summary>
public class AudioSourcePool : MonoBehaviour
{
	private List<AudioSource> m_Sources;

	void Awake()
	{
		m_Sources = new List<AudioSource>( GetComponents<AudioSource>() );
	}

	// bForceNewSource adds a source even when one is free.
	public AudioSource GetAudioSource( bool bForceNewSource = false )
	{
		if( !bForceNewSource )
		{
			foreach( AudioSource source in m_Sources )
			{
				if( !source.isPlaying )
					return source;
			}
		}

		AudioSource added = gameObject.AddComponent<AudioSource>();
		added.playOnAwake = false;
		m_Sources.Add( added );
		return added;
	}

	public AudioSource GetSourceMatchingClip( AudioClip clip )
	{
		foreach( AudioSource source in m_Sources )
		{
			if( source.clip == clip )
				return source;
		}

		return null;
	}

	// Stops the looping sounds, which would otherwise outlive the behaviour that started them.
	public void StopLoopsOnBehaviorFinish()
	{
		foreach( AudioSource source in m_Sources )
		{
			if( source.loop )
				source.Stop();
		}
	}

	public void Clear()
	{
		foreach( AudioSource source in m_Sources )
		{
			source.Stop();
			source.clip = null;
		}
	}
}
