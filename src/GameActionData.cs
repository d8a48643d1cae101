/// <summary>
/// What a menu button hands to the GameActions of the object it shows: a message for the object's
/// scripts and its number, e.g. the level whose scores a list shows.
/// </summary>
[System.Serializable]
public class GameActionData
{
    public string message = string.Empty;
    public int parameter;
}
