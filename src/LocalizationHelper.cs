using UnityEngine;

public class LocalizationHelper
{
	//Purely as a convenience.  Makes no localization sense this way.  For now DO NOT SUBSTITUTE
	//	THESE VALUES IN OTHER LANGUAGES... just substitute these tags ignore all other variables.
	//	later we may fully integrate the variable system within the localization solution?  dunno..
	public static string Lookup ( string string_tag )
	{
		string string_localized = Language.Get(string_tag);
		
		if( GameEngine.Singleton == null )
		{
			return string_localized;	
		}
		
		string_localized = string_localized.Replace("{TIMECOST}", GameEngine.Singleton.cost_of_time_change.ToString() );
		string_localized = string_localized.Replace("{WEATHERCOST}", GameEngine.Singleton.cost_of_weather_change.ToString() );
		
		// Needs InsectLibrary to exist whenever GameEngine does.
		string_localized = string_localized.Replace("{I_EATCOUNT}", InsectLibrary.Singleton.GetCurrentInsectEatCount() );
		string_localized = string_localized.Replace("{I_SILK}", InsectLibrary.Singleton.GetCurrentInsectSilkValue() );
		string_localized = string_localized.Replace("{I_SCORE}", InsectLibrary.Singleton.GetCurrentInsectScoreValue() );
		
		return string_localized;
	}
}
