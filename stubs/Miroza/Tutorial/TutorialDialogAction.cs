// The framework's dialog action (Miroza.Tutorial): shows a text from LocalizationConfig by id, or a literal text, in the
// TutorialUIManager's dialog (without "Next") while the event after it waits; part of the replacement of the Miroza
// framework.
namespace Miroza.Tutorial
{
    public class TutorialDialogAction : TutorialAction
    {
        [Json("id", "", "文本ID (LocalizationConfig)")]
        public int _textId;
        [Json("text", "", "文本 (有则不用ID)")]
        public string _text = string.Empty;

        protected override void Init()
        {
            TutorialUIManager.Instance.ShowDialog(string.IsNullOrEmpty(_text) ? LocalizationConfig.Instance.GetStringById(_textId) : _text, null);
        }

        protected override void Cancel()
        {
            TutorialUIManager.Instance.HideDialog();
        }
    }
}
