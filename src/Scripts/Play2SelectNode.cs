/*
 * Turns each child of _content into a numbered level button; a click stores that number
 * statically, loads the config item with belong 2 and the same param, and starts the track.
 */
using DG.Tweening;
using Umeng;
using UnityEngine;
using UnityEngine.UI;
using Miroza.Framework;
using Miroza.UI;

public class Play2SelectNode : Miroza.UI.Node
{
    public Transform _content;
    public GameObject _backBtn;

    void Start()
    {
        // Numbering starts at 1, so the third child is named "3", and that name is its label,
        // button id and config param.
        for (int i = 1; i <= _content.childCount; i++)
        {
            var tr = _content.GetChild(i - 1);
            tr.name = i.ToString();
            tr.GetComponentInChildren<Text>().text = tr.name;
            UIUtils.RegisterButton(tr.name, () =>
            {
                GoToCheckpoint(tr.name);
            }, _content);
        }
    }

    public static string _txtName = string.Empty;

    /// <summary>
    /// 跳转关卡
    /// </summary>
    /// <param name="txt">Identifier.</param>
    private void GoToCheckpoint(string txt)
    {
        _txtName = txt;
        // If no item matches, FirstOrDefault passes null to InitItemData.
        ModuleInfo.InitItemData(System.Linq.Enumerable.FirstOrDefault(Miroza.Config.ConfigUtils.GetConfig<StepPointConfig>()._items.Values, i => i.belong == 2 && i.param == txt));
        AppendTracks.instance.Init();
    }

    public void BackToSelect()
    {
		Miroza.UI.PageManager.Instance.OpenLastPage();
    }
}
