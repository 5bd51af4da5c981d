/*
 * Panel that shows the Playnovate score and lights one grade icon. Init caches the score text and
 * grade container and wires Close. Open refreshes, then moves the node last among its siblings so
 * it draws on top. Refresh activates only the grade child at the index GetClass gives.
 */
using Miroza.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 成绩单: Playnovate分数和按ModuleConstantData.AchievementClassParam划分的等级
/// </summary>
public class AchievementNode : Node
{
    private Text scoreText;
    private Transform grade;

    public override void Init(params object[] args)
    {
        base.Init(args);
        scoreText = transform.FindChild("panel/Score").GetComponent<Text>();
        grade = transform.FindChild("panel/Grade");
        UIUtils.RegisterButton("panel/Close", () =>
        {
            Close(true);
        }, transform);
    }

    public override void Open()
    {
        base.Open();
        Refresh();
        transform.SetAsLastSibling();
    }

    public override void Refresh()
    {
        base.Refresh();
        int score = ModuleLocalData.Instance.GetPlaynovateScore().ToInt();
        scoreText.text = score.ToString();
        int level = GetClass(score);
        for (int i = 0; i < grade.childCount; i++)
        {
            grade.GetChild(i).gameObject.SetActive(i == level);
        }
    }

    /// <summary>
    /// 成绩单等级: 分数达到的第一个阈值的序号, 0为最高
    /// </summary>
    public static int GetClass(int score)
    {
        int[] param = ModuleConstantData.Instance.AchievementClassParam;
        // Thresholds are checked in order, e.g. {90, 60, 30} with score 70 gives 1.
        for (int i = 0; i < param.Length; i++)
        {
            if (score >= param[i])
            {
                return i;
            }
        }
        // A score below every threshold gets the last grade; an empty table gives -1, which lights
        // no child.
        return param.Length - 1;
    }
}
