/*
 * Runs the settings panel: nickname editing, music and sound toggles, a head-picture button that
 * only shows a tip, and a debug-only shortcut to the scene picker. Init registers the handlers and
 * a music-on callback that OnDestroy removes. Refresh syncs the Yes/No markers and the nickname
 * field with AudioManager and PlayerInfo. Closing before the module tutorial is done starts the
 * App/APP2 tutorial, whose end marks the tutorial finished and triggers the Go button.
 */
using LitJson;
using Miroza.SaveData;
using Miroza.UI;
using Miroza.Tutorial;
using UnityEngine;
using UnityEngine.UI;

public class OptionNode : Node
{
    public InputField _nickNameInput;
    public Image _headIcon;

    public GameObject _modifyHeadBtn;
    public GameObject _modifyNickNameBtn;
    public GameObject _bgmBtn;
    public GameObject _sfxBtn;
    public GameObject _closeBtn;
    public GameObject _cheatBtn;

    public override void Init(params object[] args)
    {
        base.Init(args);

        // The cheat button shows and is wired only in debug mode; otherwise it stays hidden.
        if(DebugConfigController.Instance._Debug) {
            _cheatBtn.SetActive(true);
            UIUtils.RegisterButton(_cheatBtn.name, () =>
            {
                LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("SelectScene", "SelectScenePage");
            }, _cheatBtn.transform.parent);
        }
        else
        {
            _cheatBtn.SetActive(false);
        }
        UIUtils.RegisterButton(_closeBtn.name, () =>
        {
            Close(false);
            // 如果是第一次打开APP，关闭设置界面时开启APP教程
            if (!ModuleLocalData.Instance.IsFinishTutorial) {
                TutorialManager.Instance.StartTutorial("App/APP2", () => {
                    // FinishModuleTutorial runs before OnGoClick, which does nothing while
                    // IsFinishTutorial is false.
                    ModuleLocalData.Instance.FinishModuleTutorial();
                    ModulePage.Instance.ModuleOtherNode.OnGoClick();
                });
            }
        }, _closeBtn.transform.parent);
        UIUtils.RegisterButton(_bgmBtn.name, () =>
        {
            // Each toggle flips the setting and calls Refresh so its Yes and No markers swap.
            AudioManager.Instance.Music = !AudioManager.Instance.Music;
            Refresh();
        }, _bgmBtn.transform.parent);
        UIUtils.RegisterButton(_sfxBtn.name, () =>
        {
            AudioManager.Instance.Sfx = !AudioManager.Instance.Sfx;
            Refresh();
        }, _sfxBtn.transform.parent);
        UIUtils.RegisterButton(_modifyHeadBtn.name, () =>
        {
            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(2021), null);
        }, _modifyHeadBtn.transform.parent);
        UIUtils.RegisterButton(_modifyNickNameBtn.name, () =>
        {
            ModifyNickName();
        }, _modifyNickNameBtn.transform.parent);
        // Checks the length on every edit of the field.
        _nickNameInput.onValueChanged.AddListener((a) => {
            MiscUtils.NickNameLengthCheck(_nickNameInput);
        });
        // Option界面打开时并没有设置这个callback但是可能会被动改变声音大小
        AudioManager.Instance.AddMusicOnCallback(PlayHallMusic);
    }

    private void OnDestroy() {
        AudioManager.Instance.RemoveMusicOnCallback(PlayHallMusic);
    }

    private void PlayHallMusic() {
        AudioManager.Instance.PlayMusic("Hall");
    }

    public override void Open()
    {
        base.Open();
        Refresh();
        // Moves the panel last among its siblings so it draws above them.
        transform.SetAsLastSibling();
    }

    public override void Refresh()
    {
        base.Refresh();
        bool sfxOn = AudioManager.Instance.Sfx;
        bool musicOn = AudioManager.Instance.Music;

        _sfxBtn.transform.FindChild("Yes").gameObject.SetActive(sfxOn);
        _sfxBtn.transform.FindChild("No").gameObject.SetActive(!sfxOn);
        _bgmBtn.transform.FindChild("Yes").gameObject.SetActive(musicOn);
        _bgmBtn.transform.FindChild("No").gameObject.SetActive(!musicOn);

        // Resets the field to the saved name, dropping any unsaved edit.
        _nickNameInput.text = PlayerInfo.Instance.Nickname;
    }

    private void ModifyNickName()
    {
        // The name is captured before the request, so the callback saves exactly what was sent.
        string newName = _nickNameInput.text;
        if(!MiscUtils.IsValidNickName(newName))
        {
            return;
        }
        HttpResponse response = new HttpResponse((done, success, data, parameters) =>
        {
            // On any unsuccessful reply, including one that is not done, the saved name is kept
            // and string 3058 is shown.
            if (!success)
            {
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(3058), null);
                return;
            }
            PlayerInfo.Instance.Nickname = newName;
            Miroza.SaveData.SaveDataUtils.Save<PlayerInfo>();
            // Refreshes the title node so its name label shows the new name.
            ParentPage.GetNode<ModuleTitleNode>().Refresh();

            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(2029), null);
        });
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_UpdateNickname, response, newName);
    }

    private void ModifyHeadPhoto()
    {
    }

    private void EditAvatarComplete()
    {
        transform.Find("BigPhotoBG/Image").GetComponent<Image>().sprite = this._headIcon.sprite;
    }

    public static string GetPortraitKey(string uuid)
    {
        // For example "abc" becomes "abc_portrait".
        return uuid + "_portrait";
    }
}
