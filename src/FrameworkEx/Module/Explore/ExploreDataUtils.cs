public class ExploreDataUtils {
    public delegate int GetScore();

    public static GetScore _getScore;
    public static GetScore _getPointExceed;
    public static GetScore _getChallengeScore;
    public static HasGotTodayProp _hasGotTodayProp;

    public static void InitExploreGetDataFunc(GetScore getScore, GetScore getPointExceed, GetScore getChallengeScore) {
        _getScore = getScore;
        _getPointExceed = getPointExceed;
        _getChallengeScore = getChallengeScore;
    }

    public static void InitHasGotTodayPropFunc(HasGotTodayProp hasGotTodayProp) {
        _hasGotTodayProp = hasGotTodayProp;
    }

    public delegate bool HasGotTodayProp();
}
