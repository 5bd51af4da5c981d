// Stand-in for UnityEngine.UI's layout components (LayoutElement, GridLayoutGroup, VerticalLayoutGroup, ContentSizeFitter):
// plain stand-in of the Unity engine, written from the game's callers. They hold their settings; nothing is laid out.
namespace UnityEngine.UI
{
    public class LayoutElement : MonoBehaviour
    {
        public float preferredWidth = -1f;
        public float preferredHeight = -1f;
        public float flexibleWidth = -1f;
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing = Vector2.zero;
    }

    /// <summary>
    /// Empty here; Unity's class has spacing and padding.
    /// </summary>
    public class VerticalLayoutGroup : MonoBehaviour
    {
    }

    public class ContentSizeFitter : MonoBehaviour
    {
    }
}
