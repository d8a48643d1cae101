/*
 * On start, picks one of four ambient track names from the weather and time of day in
 * GameConditions and passes it to AmbientAudioManager. Nothing is set if the engine or conditions
 * are missing. Any weather other than CLEAR uses the rainy names, and any time other than DAY uses
 * the night names.
 */
using UnityEngine;

public class SetLevelAmbientAudio : MonoBehaviour
{
	public string CLEAR_DAY = "Default";
	public string CLEAR_NIGHT = "Default";
	public string RAINY_DAY = "Default";
	public string RAINY_NIGHT = "Default";
	
	void Start()
	{
		if( GameEngine.Singleton ) {
			
			GameConditions game_conditions = GameEngine.Singleton.GetComponent<GameConditions>();
			
			if( game_conditions ) {
				if( game_conditions.CurrentWeather == Condition_Weather.CLEAR ) {
					
					if( game_conditions.CurrentTime == Condition_Time.DAY ) {
						AmbientAudioManager.SetAmbientTrack( CLEAR_DAY );
						
					}
					else {
						AmbientAudioManager.SetAmbientTrack( CLEAR_NIGHT );
					}
					
				}
				
				else {

					if( game_conditions.CurrentTime == Condition_Time.DAY ) {
						AmbientAudioManager.SetAmbientTrack( RAINY_DAY );
						
					}
					else {
						AmbientAudioManager.SetAmbientTrack( RAINY_NIGHT );
					}
				}
			}
		}
	}
}
