// Working replacement of the maker's GeneralUIManager (global namespace), written from the game's callers: the game
// turns touch on the framework's own UI off while a full-screen video plays and on after it; the framework's UI here
// reads no such switch, so the calls change nothing.
public static class GeneralUIManager
{
    public static void DisableTouch()
    {
    }

    public static void EnableTouch()
    {
    }
}
