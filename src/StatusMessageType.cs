/// <summary>
/// Kind of HUD banner. The queue plays higher values first.
/// </summary>
public enum StatusMessageType
{
    TEXT_MESSAGE_SMALL,
    TEXT_MESSAGE,
    SHOW_GAME_PLANE_NAME,
    INSECT_DISCOVERED,
    ACHIEVEMENT_UNLOCKED,
    CLUE_FOUND,
    PUZZLE_SOLVED,
    SECRET_UNLOCKED,
    PORTAL_OPEN,
    LEVEL_CLEAR
}
