/*
 * A panel node shown before entering a play level. Init wires its buttons and caches the child
 * text, star and tip-ball references, and Execute fills them for a given step point. The records
 * and stars are filled by the static ExecutePlayCallback, and the Go button calls
 * OnGoClickCallback; both are delegates that callers assign, and when unset the panel shows only
 * the name and the picture for that group. Open stops the module page's button effect and Close
 * restarts it. Init must run before Execute, which uses the cached references.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using Miroza.UI;
using Miroza.Config;
using System;
using UnityEngine;

public class ModuleGetReadyNode : Node
{
    /// <summary>
    /// 声明点击GO回调
    /// </summary>
    public static OnGoClickDelegate OnGoClickCallback;

    /// <summary>
    /// 委托资源路径
    /// </summary>
    const string AssetPath = "FrameworkEx/Module/Module/UI/EnterPlay";

    /// <summary>
    /// This child path is passed with AssetPath plus belong to ExtraAssetsUtils.
    /// </summary>
    const string ObjPath = "panel/picture";

    public delegate void OnGoClickDelegate(StepPointConfigItem item);

    public delegate void ExecutePlay(Text record,Text beyond,GameObject[] stars, StepPointConfigItem item);

    public static ExecutePlay ExecutePlayCallback;

    Text targetName;
    Text record;
    Text beyond;
    GameObject[] stars = new GameObject[3];
    Transform tipBall;

    StepPointConfigItem item;

    public override void Init(params object[] args)
    {
        base.Init(args);

        // item is read at click time, so Go reports the item from the last Execute.
        UIUtils.RegisterButton("panel/Enter", delegate
        {
            if (OnGoClickCallback != null)
            {
                OnGoClickCallback(item);
            }
        }, transform);

        UIUtils.RegisterButton("return", delegate
        {
            Close();
        }, transform);

        UIUtils.RegisterButton("panel/tab", delegate 
        {
            // Only in debug mode: finishes the clicked item, or the current item when
            // CurrentClickItem.id is 0. It then refreshes the title, resets CurrentClickItem and
            // closes the panel.
            if (DebugConfigController.Instance._Debug)
            {
                StepPointConfigItem item;

                if (ModuleCameraAnimation.Instance.CurrentClickItem.id == 0)
                {
                    item = ModuleLocalData.Instance.GetCurrentItem();
                }
                else
                {
                    item = ModuleCameraAnimation.Instance.CurrentClickItem;
                }

                ModuleInfo.InitItemData(item);
                ModuleController.Instance.FinishStep(item);

                ModulePage.Instance.ModuleTitleNode.Refresh();

                ModuleCameraAnimation.Instance.CurrentClickItem = new StepPointConfigItem();

                Close();
            }
        }, transform);

        targetName = transform.FindChild("panel/TargetName").GetComponent<Text>();
        record = transform.FindChild("panel/Record").GetComponent<Text>();
        beyond = transform.FindChild("panel/Beyong").GetComponent<Text>();

        stars[0] = transform.FindChild("panel/Star1").gameObject;
        stars[1] = transform.FindChild("panel/Star2").gameObject;
        stars[2] = transform.FindChild("panel/Star3").gameObject;

        tipBall = transform.FindChild("panel/Tipball");
        // Presetting item lets the Go button report an item before any Execute.
        item = ModuleLocalData.Instance.GetCurrentItem();
    }

    public void Execute()
    {
        Execute(ModuleLocalData.Instance.GetCurrentItem());
    }

    public void Execute(int step)
    {
        item = ConfigUtils.GetConfig<StepPointConfig>().Get(step);
        Execute(item);
    }

    public void Execute(StepPointConfigItem _item)
    {
        // The panel opens before its fields are filled.
        Open();

        item = _item;

        targetName.text = LocalizationConfig.Instance.GetStringById(int.Parse(item.name));

        // The record and stars start hidden; ExecutePlayCallback may show them again.
        record.gameObject.SetActive(false);

        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].gameObject.SetActive(false);
        }

        // The group number is appended to the asset path, so belong 2 gives
        // "FrameworkEx/Module/Module/UI/EnterPlay2".
        var tuple = new StructUtils.Tuple<string, string>(AssetPath + item.belong, ObjPath);


        ExtraAssetsUtils.AddExtraAsset(tuple, transform);

        if (ExecutePlayCallback != null)
        {
            ExecutePlayCallback(record, beyond, stars, item);
        }

        RefreshHet();
    }

    public override void Open()
    {
        base.Open();
        ModulePage.Instance.ModuleOtherNode.StopButtonEffect();
    }

    public override void Close(bool destroy = false)
    {
        base.Close(destroy);
        // The effect restarts only while the module is unfinished and the module page is current.
        if (!ModuleLocalData.Instance.IsFinish && PageManager.Instance.CurrentPage==ModulePage.Instance)
        {
            ModulePage.Instance.ModuleOtherNode.PlayButtonEffect();
        }
    }

    void RefreshHet()
    {
        // All children are hidden and then only the one at the hat index is shown, so the index
        // must be below childCount.
        for (int i = 0; i < tipBall.childCount; i++)
        {
            tipBall.GetChild(i).gameObject.SetActive(false);
        }
        tipBall.GetChild(PlayerInfo.Instance.GetHatIndex()).gameObject.SetActive(true);
    }

    void ResetData()
    {
        targetName.text = string.Empty;
        record.text = string.Empty;
        beyond.text = string.Empty;
    }

}
