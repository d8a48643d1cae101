using UnityEngine;

/// <summary>
/// The clips for one sound: Play puts one of them on the given source and plays it, looping if
/// the group loops.
/// </summary>
[System.Serializable]
public class AudioGroup
{
	public AudioClip[] m_clipList = new AudioClip[0];
	public bool m_LoopAudio = false;

	private int m_LastClipIndex = -1;

	// Forgets the clip played last, so the next Play may pick any of them.
	public void Init()
	{
		m_LastClipIndex = -1;
	}

	// Picks a clip at random, but not the one played last when there are others. A looping group
	// already playing on the source is left running.
	public void Play( AudioSource source )
	{
		if( source == null || m_clipList.Length == 0 )
			return;

		if( m_LoopAudio && source.isPlaying && System.Array.IndexOf( m_clipList, source.clip ) >= 0 )
			return;

		int index = Random.Range( 0, m_clipList.Length );
		if( index == m_LastClipIndex && m_clipList.Length > 1 )
			index = ( index + 1 ) % m_clipList.Length;

		m_LastClipIndex = index;
		source.clip = m_clipList[ index ];
		source.loop = m_LoopAudio;
		source.Play();
	}
}
