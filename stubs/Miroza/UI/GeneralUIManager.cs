// Working replacement of the maker's GeneralUIManager (global namespace), written from the game's callers: the switch for
// touch on the framework's own UI (prompts, tutorials), turned off while a full-screen video plays.
public static class GeneralUIManager
{
    /// <summary>False between DisableTouch and EnableTouch.</summary>
    public static bool TouchEnabled { get; private set; } = true;

    public static void DisableTouch()
    {
        TouchEnabled = false;
    }

    public static void EnableTouch()
    {
        TouchEnabled = true;
    }
}
