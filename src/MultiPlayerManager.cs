using UnityEngine;

/// <summary>
/// The two player slots: the joystick each player uses and the spider each one controls.
/// </summary>
public class MultiPlayerManager : MonoBehaviour
{
	[System.Serializable]
	public class PlayerInfo
	{
		public int player_number;
		public int joystick_id;

		// The spider in the scene with this player's number, or null.
		public Spider spider
		{
			get
			{
				foreach( Spider s in Object.FindObjectsOfType<Spider>() )
				{
					if( s.PlayerNumber == player_number )
						return s;
				}

				return null;
			}
		}
	}

	private static MultiPlayerManager s_pSingleton = null;
	public static MultiPlayerManager Singleton
	{
		get { return s_pSingleton; }
	}

	public PlayerInfo Player1 = new PlayerInfo { player_number = 1 };
	public PlayerInfo Player2 = new PlayerInfo { player_number = 2 };

	void Awake()
	{
		s_pSingleton = this;
	}
}
