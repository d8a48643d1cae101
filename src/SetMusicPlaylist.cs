/*
 * Sets the MusicManager on the object tagged MusicMaster to this playlist name. It does this on
 * Start and on every OnEnable, so the first activation applies it twice.
 */
using UnityEngine;

public class SetMusicPlaylist : MonoBehaviour
{
	public string playlist_name = "DefaultPlaylist";
	
	void Start()
	{
		GameObject obj = GameObject.FindGameObjectWithTag( "MusicMaster" );
		MusicManager man = obj.GetComponent<MusicManager>();
		
		man.SetPlaylistByName( playlist_name );
	}
	
	void OnEnable()
	{
		GameObject obj = GameObject.FindGameObjectWithTag( "MusicMaster" );
		MusicManager man = obj.GetComponent<MusicManager>();
		
		man.SetPlaylistByName( playlist_name );
	}
}
