using UnityEngine;

/// <summary>
/// The clips for one sound: Play puts one of them, picked at random, on the given source and
/// plays it, looping if the group loops.
/// </summary>
[System.Serializable]
public class AudioGroup
{
	public AudioClip[] m_clipList = new AudioClip[0];
	public bool m_LoopAudio = false;

	public void Play( AudioSource source )
	{
		if( source == null || m_clipList.Length == 0 )
			return;

		source.clip = m_clipList[ Random.Range( 0, m_clipList.Length ) ];
		source.loop = m_LoopAudio;
		source.Play();
	}
}
