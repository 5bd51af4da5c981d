public enum ExaminationConfigItemType
{
    /// <summary>
    /// Selects which list GetQuestionTestByNo, CheckAnswer and GetQuestionTestCount read.
    /// </summary>
    Queue, //顺序答题
    Random, //随机答题
    ErrorReview, //错题自选
    Today, //每日一测
}
