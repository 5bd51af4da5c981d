// Stand-in for UnityEngine.UI's graphics (Graphic, Text, Image, RawImage, Outline): plain stand-in of the Unity engine,
// written from the game's callers. Data holders: nothing is drawn.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField]
        float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>Sizes the rect to the sprite's pixel size (sprite and canvas at the default 100 pixels per unit).</summary>
        public void SetNativeSize()
        {
            if (sprite == null)
                return;
            RectTransform rt = (RectTransform)transform;
            rt.anchorMax = rt.anchorMin;
            // Unity divides by sprite-over-canvas pixels per unit; here that ratio is always 1.
            rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Outline : MonoBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }
}
