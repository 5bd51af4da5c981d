using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Miroza.UI;
using Miroza.Lottery;
using Miroza.Tutorial;
/// <summary>
/// 游戏内节点
/// </summary>
public class Play1GameRunningNode : Node
{
    //抛物线剪短移动速度
    [Header("抛物线剪短移动速度")]
    public float guideLineShortTipMoveSpeed = 50;
    //抛物线剪短消失速度
    [Header("抛物线剪短消失速度")]
    public float guideLineShortTipFadeSpeed = 1.5f;

    //连击数Text
    private Text comboText;
    //剩余生命数量Text
    private Text lifeCount;
    //总分数Text
    private Text totleScore;
    //Combo
    private GameObject combo;
    //能量条
    private Transform powerLight;
    //击中相框得分
    private Transform hitScore;
    //相框装满加命
    private Transform rimFullAddLife;
    //击中相框颜色
    private Color hitScoreColor;
    //相框装满颜色
    private Color addLifeScoreColor;
    //关卡数字节点
    private Transform level;
    //关卡数字
    private Text levelNumber;
    //抛物线剪短提示
    private Transform guideLineShortTip;
    //任务车
    private Transform taskCar;
    //任务杆
    private Transform taskHandle;
    //完成文字
    private GameObject completeText;
    //任务进度条
    private Slider progressBar;
    //任务进度文字
    private Text progressText;

    public RectTransform ToturialBeginPoint;
    public RectTransform ToturialEndPoint;

    //任务UI参数
    private float taskCarMin, taskCarMax;

    //抛物线剪短是否移动
    private bool isGuideLineShortAnim = false;
    //击中相框得分是否移动
    [SerializeField]
    private float hitScoreMoveSpeed = 500;
    [SerializeField]
    private float hitScoreHideSpeed = 15;
    private bool hitScoreAnim = false;
    private Text hitScoreText;

    //相框击中加命是否移动
    private bool rimFullScoreAnim = false;
    [SerializeField]
    private float rimFullScoreMoveSpeed = 50;
    [SerializeField]
    private float rimFullScoreHideSpeed = 1.5f;
    private Text rimFullScoreText;

    public override void Init(params object[] args)
    {
        base.Init(args);
        UIUtils.RegisterButton("Pause", () =>
        {
            TutorialUIManager.Instance.Hide();
            ShowGamePause();
            //进入暂停菜单
            PageManager.Instance.CurrentPage.AddNode<GamePauseNode>(
                true,
                new UnityAction(() =>
                {
                    OnPauseRetrnClick();
                    QuitPauseMenu();
                }),
                new UnityAction(() =>
                {
                    OnPauseRetryClick();
                    QuitPauseMenu();
                }),
                new UnityAction(() =>
                {
                    ClosePause();
                    QuitPauseMenu();
                })
                );
        }, transform);
        UIUtils.RegisterButton("Task/Complete/return", () =>
        {
            Play1DataBase.Instance.Life = -1;
        }, transform);
        level = transform.FindChild("Level");
        hitScore = transform.FindChild("HitScore");
        rimFullAddLife = transform.FindChild("RimFullAddLife");
        combo = transform.FindChild("Combo").gameObject;
        levelNumber = level.FindChild("Number").GetComponent<Text>();
        guideLineShortTip = transform.FindChild("GuideLineShortTip");
        completeText = transform.FindChild("Task/Complete").gameObject;
        powerLight = transform.FindChild("PowerLight");
        lifeCount = transform.FindChild("LifeIcon/Count").GetComponent<Text>();
        comboText = combo.transform.FindChild("ComboText").GetComponent<Text>();
        totleScore = transform.FindChild("TotleScore/Text").GetComponent<Text>();
        progressText = transform.FindChild("Task/Progress").GetComponent<Text>();
        progressBar = transform.FindChild("Task/Slider").GetComponent<Slider>();
        combo.transform.localPosition = Play1ConstantData.Instance.ComboPosition;
        taskCar = transform.FindChild("Task/Slider/car");
        taskHandle = transform.FindChild("Task/Slider/taskHandle");
        taskCarMin = transform.FindChild("Task/Slider").GetComponent<RectTransform>().rect.width * -0.5f + taskCar.GetComponent<RectTransform>().rect.width * 0.5f;
        taskCarMax = transform.FindChild("Task/Slider").GetComponent<RectTransform>().rect.width * 0.5f - taskCar.GetComponent<RectTransform>().rect.width * 0.5f;
        ResetData();
    }
    /// <summary>
    /// 退出暂停菜单后载入ui效果
    /// </summary>
    private void QuitPauseMenu()
    {
        GamePauseNode node = PageManager.Instance.CurrentPage.GetNode<GamePauseNode>();
        TutorialUIManager.Instance.Show();
        node.Close(false);
    }
    /// <summary>
    /// 重置ui显示效果
    /// </summary>
    public void ResetData()
    {
        combo.SetActive(false);
        RefreshLife(Play1DataBase.Instance.Life);
        guideLineShortTip.localPosition = Play1Page.HideObjectPosition;
        comboText.text = Play1DataBase.Instance.Combo.ToString();
        totleScore.text = Play1DataBase.Instance.TotalScore.ToString();
        hitScoreColor = hitScore.GetComponent<Text>().color;
        addLifeScoreColor = rimFullAddLife.GetComponent<Text>().color;
        levelNumber.text = Play1DataBase.Instance.LevelNumber.ToString();
        completeText.SetActive(Play1DataBase.Instance.IsCompleteTask);
        RefreshTaskProgress(0);
        progressText.gameObject.SetActive(!Play1DataBase.Instance.IsCompleteTask);
    }

    void Update()
    {
        if (hitScoreAnim)
        {
            HitScoreAnim();
        }
        if (rimFullScoreAnim)
        {
            RimFullAddLifeAnim();
        }
        if (isGuideLineShortAnim)
        {
            GuideLineShortAnim();
        }
    }
    /// <summary>
    /// 刷新命数
    /// </summary>
    /// <param name="life"></param>
    public void RefreshLife(int life)
    {
        lifeCount.text = "×" + life;
    }
    /// <summary>
    /// 刷新任务
    /// </summary>
    /// <param name="progress"></param>
    public void RefreshTaskProgress(int progress)
    {
        progressText.text = progress + " / " + Play1DataBase.Instance.CompleteNumber;
        StartCoroutine(SetProgressBar(progress * 1f / Play1DataBase.Instance.CompleteNumber));
    }

    /// <summary>
    /// 进度条移动
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private IEnumerator SetProgressBar(float value)
    {
        float temp = taskHandle.localPosition.x;
        while (progressBar.value < value)
        {
            progressBar.value += Time.deltaTime * 2;
            temp = taskHandle.localPosition.x;
            temp = Mathf.Clamp(temp, taskCarMin, taskCarMax);
            taskCar.localPosition = new Vector3(temp, taskCar.localPosition.y, 0);
            yield return null;
        }
        if (value > 0.9991)
        {
            CompleteTask();
        }
        progressBar.value = value;
        if (value == 0)
            taskCar.localPosition = new Vector3(taskCarMin, taskCar.localPosition.y, 0);
    }
    /// <summary>
    /// 刷新总分数
    /// </summary>
    public void RefreshTotleScore()
    {
        totleScore.text = ((int)Play1DataBase.Instance.TotalScore.ToFloat()).ToString();
    }
    /// <summary>
    /// 显示抛物线变短特效
    /// </summary>
    public void ShowGuideLineShortTip()
    {
        guideLineShortTip.localPosition = Play1Page.Instance.WorldToCanvasPoint(Play1PlayerManager.Instance.transform.position) + Vector3.up * 20;
        guideLineShortTip.GetComponent<Outline>().effectColor = Color.white;
        guideLineShortTip.GetComponent<Text>().color = new Color(0, 0, 0, 1);
        isGuideLineShortAnim = true;
    }
    /// <summary>
    /// 抛物线变短特效（扑闪）
    /// </summary>
    private void GuideLineShortAnim()
    {
        guideLineShortTip.localPosition += new Vector3(0, guideLineShortTipMoveSpeed * Time.deltaTime, 0);
        Text tex = guideLineShortTip.GetComponent<Text>();
        tex.color -= new Color(0, 0, 0, guideLineShortTipFadeSpeed * Time.deltaTime);
        Outline ol = guideLineShortTip.GetComponent<Outline>();
        ol.effectColor -= new Color(0, 0, 0, guideLineShortTipFadeSpeed * Time.deltaTime);
        if (guideLineShortTip.GetComponent<Text>().color.a < 0.01f)
        {
            isGuideLineShortAnim = false;
            guideLineShortTip.localPosition = Play1Page.HideObjectPosition;
        }
    }
    /// <summary>
    /// 击中相框刷新ui
    /// </summary>
    public void HitRim()
    {
        totleScore.text = ((int)Play1DataBase.Instance.TotalScore.ToFloat()).ToString();
        combo.SetActive(true);
        comboText.text = Play1DataBase.Instance.Combo.ToString();
#if MIROZA_DEVELOP
        LogManager.Log(((int)Play1DataBase.Instance.TotalScore.ToFloat()));
#endif
        if (Play1DataBase.Instance.LastHit)
        {
        }
    }
    /// <summary>
    /// 没有击中相框刷新ui
    /// </summary>
    public void NotHitRim()
    {
        combo.SetActive(false);
        comboText.text = Play1DataBase.Instance.Combo.ToString();
    }
    /// <summary>
    /// 显示击中相框得分的位置
    /// </summary>
    /// <param name="screenPos"></param>
    public void ShowHitScore(Vector3 screenPos, string score)
    {
        hitScore.localPosition = screenPos;
        hitScoreText = hitScore.GetComponent<Text>();
        hitScoreText.text = "+" + score;
        hitScoreAnim = true;
    }
    public void ShowHitScore(string score)
    {
        hitScore.localPosition = Play1ConstantData.Instance.GuideLineTipPosition;
        hitScoreText = hitScore.GetComponent<Text>();
        hitScoreText.text = "+" + score;
        hitScoreAnim = true;
    }
    /// <summary>
    /// 击中相框得分动画
    /// </summary>
    private void HitScoreAnim()
    {
        hitScore.localPosition += new Vector3(0, hitScoreMoveSpeed * Time.deltaTime, 0);
        hitScoreText.color -= new Color(0, 0, 0, hitScoreHideSpeed * Time.deltaTime);
        if (hitScoreText.color.a < 0.1f)
        {
            hitScoreAnim = false;
            hitScoreText.color = hitScoreColor;
            hitScore.localPosition = Play1Page.HideObjectPosition;
        }
    }
    /// <summary>
    /// 显示相框装满得分的位置
    /// </summary>
    public void ShowRimFullAddLife()
    {
        if (Play1DataBase.Instance.LevelNumber == Play1DataBase.Instance.MaxLevel)
            levelNumber.text = "MAX " + Play1DataBase.Instance.LevelNumber.ToString();
        else
            levelNumber.text = Play1DataBase.Instance.LevelNumber.ToString();

        rimFullAddLife.localPosition = lifeCount.transform.parent.localPosition + new Vector3(350, 0, 0);
        rimFullScoreText = rimFullAddLife.GetComponent<Text>();
        rimFullScoreText.text = "+" + Play1ConstantData.Instance.RimFullAddLife;
        rimFullScoreAnim = true;
    }
    /// <summary>
    /// 相框装满得分动画
    /// </summary>
    private void RimFullAddLifeAnim()
    {
        rimFullAddLife.localPosition += new Vector3(0, rimFullScoreMoveSpeed * Time.unscaledDeltaTime, 0);
        rimFullScoreText.color -= new Color(0, 0, 0, rimFullScoreHideSpeed * Time.unscaledDeltaTime);
        if (rimFullScoreText.color.a < 0.1f)
        {
            rimFullScoreAnim = false;
            rimFullScoreText.color = addLifeScoreColor;
            rimFullAddLife.localPosition = Play1Page.HideObjectPosition;
        }
    }
    /// <summary>
    /// 完成任务刷新ui
    /// </summary>
    public void CompleteTask()
    {
        completeText.SetActive(true);
        progressText.gameObject.SetActive(false);
        if ((Play1DataBase.Instance.Mode == Play1Mode.Hard || Play1DataBase.Instance.Mode == Play1Mode.Nomal))
        {
            if (Play1DataBase.Instance.Record == 0)
            {
                Play1Page.Instance.ShowGameOver();
            }
        }
    }

    /// <summary>
    /// 刷新能量条
    /// </summary>
    /// <param name="value"></param>
    public void SetPowerBar(float value)
    {
        value = Mathf.Clamp(value, 0, Play1ConstantData.Instance.MaxPower);
        float border = Play1ConstantData.Instance.MaxPower * Play1ConstantData.Instance.PowerFunctionBorder / 100;
        if (value < border)
        {
            for (int i = 0; i < powerLight.childCount; i++)
            {
                powerLight.GetChild(i).gameObject.SetActive((int.Parse(powerLight.GetChild(i).name) * 1f / powerLight.childCount) < (value / Play1ConstantData.Instance.MaxPower));
            }
        }
        else
        {
            for (int i = 0; i < powerLight.childCount; i++)
            {
                float temp = float.Parse(powerLight.GetChild(i).name) / powerLight.childCount;
                powerLight.GetChild(i).gameObject.SetActive((temp / (temp + Play1ConstantData.Instance.PowerFunctionCoefficient_2) * Play1ConstantData.Instance.PowerFunctionCoefficient_3) < (value / Play1ConstantData.Instance.MaxPower));
            }
        }
    }

    /***打开暂停菜单***/
    private void ShowGamePause()
    {
#if MIROZA_DEVELOP
        LogManager.LogStation();
#endif
        Play1GameManager.Instance.Pause();
    }
    /***返回键被点击***/
    private void OnPauseRetrnClick()
    {
        ClosePause();
        Play1GameManager.Instance.GameReturn();
    }
    /***再来一局按钮被点击***/
    private void OnPauseRetryClick()
    {
        ClosePause();
        Play1GameManager.Instance.GameRetry();
    }
    /***关闭暂停菜单***/
    public void ClosePause()
    {
        Play1GameManager.Instance.UnPause();
    }
}
