using UnityEngine;

/// <summary>
/// Sits on the object tagged MusicMaster and plays the tracks of the current playlist on its
/// AudioSource one after another, starting over after the last.
/// </summary>
[RequireComponent( typeof(AudioSource) )]
public class MusicManager : MonoBehaviour
{
	[System.Serializable]
	public class Playlist
	{
		public string name;
		public AudioClip[] tracks = new AudioClip[0];
	}

	public Playlist[] playlists = new Playlist[0];

	private AudioSource m_AudioSource;
	private Playlist m_CurrentPlaylist;
	private int m_CurrentTrack;

	void Awake()
	{
		m_AudioSource = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Starts the named playlist from its first track. The playlist already playing goes on
	/// undisturbed, so rooms and levels that share it don't restart the music.
	/// </summary>
	public void SetPlaylistByName( string playlist_name )
	{
		if( m_CurrentPlaylist != null && m_CurrentPlaylist.name == playlist_name )
			return;

		foreach( Playlist playlist in playlists )
		{
			if( playlist.name == playlist_name )
			{
				m_CurrentPlaylist = playlist;
				m_CurrentTrack = 0;
				PlayCurrentTrack();
				return;
			}
		}
		Debug.LogWarning( "MusicManager has no playlist named " + playlist_name );
	}

	void Update()
	{
		if( m_CurrentPlaylist != null && m_CurrentPlaylist.tracks.Length > 0 && !m_AudioSource.isPlaying )
		{
			m_CurrentTrack = (m_CurrentTrack + 1) % m_CurrentPlaylist.tracks.Length;
			PlayCurrentTrack();
		}
	}

	/// <summary>
	/// An empty playlist is silence.
	/// </summary>
	void PlayCurrentTrack()
	{
		m_AudioSource.Stop();
		if( m_CurrentPlaylist.tracks.Length == 0 )
			return;

		m_AudioSource.clip = m_CurrentPlaylist.tracks[m_CurrentTrack];
		m_AudioSource.loop = false;
		m_AudioSource.Play();
	}
}
