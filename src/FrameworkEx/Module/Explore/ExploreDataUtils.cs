/// <summary>
/// Holds static score and prop-availability callbacks that other code installs through the two Init
/// methods. Each field stays null until its Init method runs.
/// </summary>
public class ExploreDataUtils {
    public delegate int GetScore();

    public static GetScore _getScore;
    public static GetScore _getPointExceed;
    public static GetScore _getChallengeScore;
    public static CanGetTodayProp _canGetTodayProp;

    public static void InitExploreGetDataFunc(GetScore getScore, GetScore getPointExceed, GetScore getChallengeScore) {
        _getScore = getScore;
        _getPointExceed = getPointExceed;
        _getChallengeScore = getChallengeScore;
    }

    public static void InitCanGetTodayPropFunc(CanGetTodayProp canGetTodayProp) {
        _canGetTodayProp = canGetTodayProp;
    }

    public delegate bool CanGetTodayProp();
}
