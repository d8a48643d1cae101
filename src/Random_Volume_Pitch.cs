using UnityEngine;

/// <summary>
/// Gives each sound that starts on the AudioSource beside it a random volume and pitch from the
/// ranges, so repeated sounds don't all sound alike.
/// </summary>
[RequireComponent( typeof(AudioSource) )]
public class Random_Volume_Pitch : MonoBehaviour
{
	public Vector2 m_VolumeRange = new Vector2(0.8f, 1f);
	public Vector2 m_PitchRange = new Vector2(0.9f, 1.1f);

	private AudioSource m_AudioSource;
	private bool m_WasPlaying;

	void Awake()
	{
		m_AudioSource = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Trigger messages come before Update, so a sound they start is changed in its first frame.
	/// </summary>
	void Update()
	{
		bool playing = m_AudioSource.isPlaying;
		if( playing && !m_WasPlaying )
		{
			m_AudioSource.volume = Random.Range( m_VolumeRange.x, m_VolumeRange.y );
			m_AudioSource.pitch = Random.Range( m_PitchRange.x, m_PitchRange.y );
		}
		m_WasPlaying = playing;
	}
}
