//playingStatu的取值(GM): 1画笔 2橡皮擦 3运行 4结束 5显示预设 6教程 7按住删除键
public enum RollercoasterPlay3GameStatuType
{
    /// <summary>
    /// Only 2 and 3 have members, so other listed statuses cast to unnamed values.
    /// </summary>
    eraser = 2,
    gaming = 3,
}
