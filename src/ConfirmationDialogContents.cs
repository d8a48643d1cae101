/// <summary>
/// Which question the confirmation dialog asks.
/// </summary>
public enum ConfirmationDialogContents
{
    GOOGLE_PLAY_BACK_AGAIN_TO_QUIT,
    START_NEW_GAME
}
