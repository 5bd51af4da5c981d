/*
 * Holds two config items in static fields: the current level item and a one-off item. Each has an
 * Init that stores it and a Get that returns it. Reset swaps in a new empty instance, so after a
 * reset a getter returns an object; before any Init or Reset it returns null.
 */
using UnityEngine;
using Miroza.Config;
using Miroza.UI;

public static class ModuleInfo
{
    static StepPointConfigItem CurrentLevelItem;
    static StepPointConfigItem OnceItem;

    public static Int OldPlaynovateScore;
    public static StepPointConfigItem GetLevelItem()
    {
        return CurrentLevelItem;
    }

    public static bool isOpenedApplication = false;

    public static void InitItemData(StepPointConfigItem item)
    {
        CurrentLevelItem = item;

    }

    public static void ResetItemData()
    {
        CurrentLevelItem = new StepPointConfigItem();
    }

    public static StepPointConfigItem GetOnceItem()
    {
        return OnceItem;
    }

    public static void InitOnceItem(StepPointConfigItem item)
    {
        OnceItem=item;
    }

    public static void ResetOnceItem()
    {
        OnceItem = new StepPointConfigItem();
    }
}
