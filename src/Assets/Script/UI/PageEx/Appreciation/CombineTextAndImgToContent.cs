/*
 * Builds a vertical column of UI children from localized content. FillContent splits a
 * '|'-separated list of localization ids and looks each one up. AppendContent then splits each
 * looked-up string on '|' into segments: segments containing "Sprite:" become images loaded from
 * resources, and the rest become text. When a call is marked as an answer, a lettered sign (A, B,
 * …) follows the segments, is placed beside the last segment one frame later, and shares the click
 * action. _curIndex numbers the answers, and Clear resets it along with the children.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;

[RequireComponent(typeof(VerticalLayoutGroup), typeof(ContentSizeFitter))]
public class CombineTextAndImgToContent : MonoBehaviour {
    public GameObject _textPrefab;
    public GameObject _imagePrefab;
    public GameObject _answerSignPrefab;
    private readonly string typeStr = "Sprite:";
    private int _curIndex = 1; // 自增,记录答案按钮

    /// <summary>
    /// Resets the answer counter so the first answer sign on this component is labelled "A".
    /// </summary>
    private void Awake() {
        _curIndex = 1;
    }

    /// <summary>
    /// Adds one localized string as child objects in split order, so the layout group stacks them
    /// vertically. An answer sign is added after them.
    /// </summary>
    private void AppendContent(string id, string text, Action clkAction, bool isAnswer) {
        // Holds the last segment actually created. It stays null only when every segment was an
        // image whose sprite failed to load; in that case the sign is neither repositioned nor
        // made clickable through a segment.
        GameObject obj = null;
        var contents = text.Split('|');
        for (int i = 0; i < contents.Length; i++) {
            bool isText = !contents[i].Contains(typeStr);
            if (isText) {
                obj = Instantiate(_textPrefab);
                obj.GetComponent<Text>().text = contents[i];
            } else {
                // Keeps only the text after the marker and appends it to the resource folder; for
                // example "Sprite:/Q1" loads "FrameworkEx/Module/Examination/Q1".
                var imgUrl = contents[i].Substring(contents[i].IndexOf(typeStr) + typeStr.Length);
                var sprite = ResourceLoadUtils.Load<Sprite>("FrameworkEx/Module/Examination" + imgUrl, false);
                // A missing sprite drops the segment silently, and obj keeps pointing at the
                // previous segment.
                if (sprite == null) {
                    continue;
                }
                obj = Instantiate(_imagePrefab);
                var img = obj.GetComponent<Image>();
                img.sprite = sprite;

                var layout = obj.GetComponent<LayoutElement>();
                // flexibleWidth is set only on a LayoutElement created here; a prefab's own
                // LayoutElement keeps its settings.
                if (layout == null) {
                    layout = obj.AddComponent<LayoutElement>();
                    layout.flexibleWidth = 1;
                }

                // Scales the sprite's pixel size by 2.4; for example, a 100x50 sprite asks for
                // 240x120.
                layout.preferredWidth = sprite.rect.width * 2.4f;
                layout.preferredHeight = sprite.rect.height * 2.4f;

                obj.SetActive(true);
            }
            obj.SetActive(true);
            obj.transform.SetParent(transform);
            obj.transform.localScale = Vector3.one;
            // The "Img" or "Text" prefix is what ResetAnswerSign checks to choose its vertical
            // offset.
            obj.name = (isText ? "Text" : "Img") + id;
        }

        if (isAnswer) {
            var go = Instantiate(_answerSignPrefab);
            go.transform.SetParent(transform);
            go.transform.localScale = Vector3.one;
            if (obj != null) {
                // Runs on PageManager so the repositioning does not depend on this component's
                // coroutines.
                PageManager.Instance.StartCoroutine(ResetAnswerSign(go.GetComponent<RectTransform>(), 60f, obj.GetComponent<RectTransform>()));
            }
            go.name = "Index" + _curIndex;
            go.GetComponentInChildren<Text>().text = NunberToChar(_curIndex);
            go.SetActive(true);

            if (clkAction != null) {
                // Both the sign and the last segment are registered by name under their shared
                // parent, so either one triggers the same action.
                UIUtils.RegisterButton(go.name, () => { clkAction(); }, go.transform.parent);
                if (obj != null) {
                    UIUtils.RegisterButton(obj.name, () => { clkAction(); }, obj.transform.parent);
                }
            }

            // Advances only for answers, so plain content does not consume letters.
            _curIndex++;
        }
    }

    /// <summary>
    /// 修改
    ///   答案图标的位置等
    /// </summary>
    private IEnumerator ResetAnswerSign(RectTransform rt, float x, RectTransform dest, RectTransform imgRect = null) {
        // Waits one frame so the layout group has positioned dest before its anchoredPosition is
        // read.
        yield return null;

        if (rt != null) {
            if (dest.name.Contains("Img")) {
                // Aligns the sign near the image's lower part; for example, with dest y = -300 and
                // preferredHeight 240, y = -300 - 120 + 40 = -380.
                rt.anchoredPosition = new Vector2(x, dest.anchoredPosition.y - dest.GetComponent<LayoutElement>().preferredHeight * 0.5f + 40);
            } else {
                rt.anchoredPosition = new Vector2(x, dest.anchoredPosition.y + 25);
            }
        }
    }

    // 数字转 字母
    private string NunberToChar(int number) {
        // Maps 1 to char code 65 ("A"), 2 to "B", and so on; a number outside 1..36 gives an empty
        // string.
        if (number >= 1 && number <= 36) {
            var charCode = number + 64;
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            byte[] byteArray = new byte[] {
                (byte) charCode
            };
            return asciiEncoding.GetString(byteArray);
        }
        return string.Empty;
    }

    public void Clear() {
        // Clears the built content and restarts answer lettering at "A".
        UIUtils.DestroyChildren(transform);
        _curIndex = 1;
    }

    public void FillContent(string id, string content, Action clkAction, bool isAnswer = false) {
        var contents = content.Split('|');

        foreach (var cont in contents) {
            // Each piece must be an integer localization id, because int.Parse throws otherwise.
            // Every piece is appended with the same id, action and answer flag.
            AppendContent(id, LocalizationConfig.Instance.GetStringById(int.Parse(cont)), clkAction, isAnswer);
        }
    }
}
