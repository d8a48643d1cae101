/// <summary>
/// What a menu button hands to the GameActions of the object it shows: a message for the object's
/// scripts and its parameter.
/// </summary>
[System.Serializable]
public class GameActionData
{
    public string message = string.Empty;
    public string parameter = string.Empty;
}
