/// <summary>
/// Holds the string constants shared by the Play3 code: the scene, group and end point names used
/// when prefabs are created, the tag strings, the numbered track types, and two separator strings.
/// Each value must stay in step with the matching names and tags set up in the scene.
/// </summary>
public class RollercoasterPlay3Tool
{
    #region 涉及预设体生成时的命名规则
    public const string sceneName_rollerCoasterPlay3 = "rollerCoasterPlay3";
    public const string orbitalGroupName = "orbitalGroup";
    public const string gameEndPointName = "endPoint";
    #endregion

    #region Tag
    public const string tag_roundOrbital = "Play3_roundOrbital";
    public const string tag_ordinaryOrbital = "Play3_ordinaryOrbital";
    public const string tag_prop = "Play3_prop";
    public const string tag_car = "Play3_car";
    public const string tag_supplementOrbital = "Play3_supplementOrbital";
    #endregion

    #region 轨道编号
    public const string orbitalNo_preview = "11";
    public const string orbitalNo_ordinary = "0";
    public const string orbitalNo_uniform = "1";
    public const string orbitalNo_accelerate = "2";
    public const string orbitalNo_braking = "3";
    #endregion

    public const string separator_orbital = "_";
    public const string separator_childOrbital = ".";
}
