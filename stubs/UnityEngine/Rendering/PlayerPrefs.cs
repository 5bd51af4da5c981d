// Stand-in for UnityEngine.PlayerPrefs: the game only clears it and stores nothing there. Part of the plain stand-in
// of the Unity engine, written from the game's callers.
namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>Clears the stored preferences; nothing in the game stores any.</summary>
        public static void DeleteAll()
        {
        }
    }
}
