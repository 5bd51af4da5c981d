// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUIStyle, GUIStyleState): plain stand-in of the Unity engine,
// written from the game's callers. Nothing is drawn, so no GUI button is ever pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            // Always false; Unity's Button returns true on the frame it is clicked.
            return false;
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }
}
