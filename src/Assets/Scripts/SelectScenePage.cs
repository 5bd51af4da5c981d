/*
 * Page with two play buttons and a return button. Each play button clears ModuleInfo item data,
 * then loads the scene (res) and opens the page (name) of the PlayConfig entry for belong 1 or 2.
 * Return loads ModulePage in the Module scene.
 */
using Miroza.Config;
using Miroza.UI;

public class SelectScenePage : Page
{
    public override void Open()
    {
        base.Open();

        RegisterPlay("Play1", 1);
        RegisterPlay("Play2", 2);
        UIUtils.RegisterButton("Return", () =>
        {
            LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Module", "ModulePage", false);
        }, transform);
    }

    /// <summary>
    /// 不带关卡进入Play: 清空关卡数据, 载入PlayConfig里的场景(res)和页面(name)
    /// </summary>
    void RegisterPlay(string button, int belong)
    {
        UIUtils.RegisterButton(button, () =>
        {
            ModuleInfo.ResetItemData();
            PlayConfigItem play = ConfigUtils.GetConfig<PlayConfig>().Get(belong);
            LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage(play.res, play.name, false);
        }, transform);
    }
}
