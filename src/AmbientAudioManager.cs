using UnityEngine;

/// <summary>
/// Loops the level's ambient track (rain, wind, night sounds...) on its AudioSource. Levels choose
/// the track by name through the static SetAmbientTrack; with no manager loaded it does nothing.
/// </summary>
[RequireComponent( typeof(AudioSource) )]
public class AmbientAudioManager : MonoBehaviour
{
	[System.Serializable]
	public class AmbientTrack
	{
		public string name;
		public AudioClip clip;
	}

	public AmbientTrack[] tracks = new AmbientTrack[0];

	private static AmbientAudioManager s_pSingleton = null;
	private AudioSource m_AudioSource;

	void Awake()
	{
		s_pSingleton = this;
		m_AudioSource = GetComponent<AudioSource>();
	}

	public static void SetAmbientTrack( string track_name )
	{
		if( s_pSingleton != null )
			s_pSingleton.PlayTrack( track_name );
	}

	/// <summary>
	/// The track already playing goes on undisturbed; an unknown name stops the ambience.
	/// </summary>
	void PlayTrack( string track_name )
	{
		foreach( AmbientTrack track in tracks )
		{
			if( track.name == track_name )
			{
				if( m_AudioSource.clip == track.clip && m_AudioSource.isPlaying )
					return;

				m_AudioSource.clip = track.clip;
				m_AudioSource.loop = true;
				m_AudioSource.Play();
				return;
			}
		}
		Debug.LogWarning( "AmbientAudioManager has no track named " + track_name );
		m_AudioSource.Stop();
	}
}
