/// <summary>
/// Holds the numeric text IDs used by the explore code, which passes them to GetString to get the
/// messages it shows, such as game-success and teaching tips. The values are plain static ints, so
/// any code can read or change them. Changing a number changes which text appears wherever that
/// field is used.
/// </summary>
public class ExploreStrings
{ 
	public static int AlreadyGetEnd = 40021;
	public static int BetterThanFriends = 40007;
	public static int CannotUseThisRail = 40031;
	public static int CompleteAllTeachLevels = 40029;
	public static int CongratulationToOpenNewRegion = 40024;
	public static int CouldLevelUp = 40030;
	public static int Excceed = 3010;
	public static int ExitTip = 2027;
	public static int ExploreGameName = 70007;
	public static int Free2OpenTip = 40017;
	public static int GameSucceed = 40023;
	public static int GetPoints = 40027;
	public static int GetStarMission = 40011;
	public static int HasToPassEndInterface = 40022;
	public static int HistoryHighPoints = 40028;
	public static int NewRecord = 40026;
	public static int NotEnoughRails = 40020;
	public static int NotEnoughStars = 40015;
	public static int RailCollision = 40018;
	public static int RailCollisionClear = 40019;
	public static int StarsAddTo = 40025;
	public static int TeachingEndTip = 40036;
	public static int TeachingLevelUpTip = 40033;
	public static int TeachingOpenNewRegion = 40034;
	public static int ChallengeCompleteTip = 40016;
}
