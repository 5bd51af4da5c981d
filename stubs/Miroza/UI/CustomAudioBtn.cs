// Working replacement of the maker's CustomAudioBtn (Miroza.UI), written from the game's callers: a button's own click
// sound, played through AudioManager when the button is clicked.
using UnityEngine;
using UnityEngine.UI;

namespace Miroza.UI
{
    public class CustomAudioBtn : MonoBehaviour
    {
        public string m_AudioType = string.Empty;

        /// <summary>The button's CustomAudioBtn, added on first use; its sound plays on every click.</summary>
        public static CustomAudioBtn Get(GameObject go)
        {
            CustomAudioBtn audio = go.GetComponent<CustomAudioBtn>();
            if (audio == null)
            {
                audio = go.AddComponent<CustomAudioBtn>();
                Button button = go.GetComponent<Button>();
                if (button != null)
                    button.onClick.AddListener(audio.Play);
            }
            return audio;
        }

        void Play()
        {
            if (!string.IsNullOrEmpty(m_AudioType))
                AudioManager.Instance.PlaySfx(m_AudioType);
        }
    }
}
