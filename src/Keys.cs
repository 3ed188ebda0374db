/// <summary>
/// String constants used as storage keys. LevelAvatar appends the current game-mode prefix to
/// MaxLevelCompleded before reading PlayerPrefs, so that value is kept separately per mode. Saved
/// data stays reachable only while its key string is unchanged, so renaming a value here detaches
/// it from anything already stored under the old string. The values are short codes rather than
/// their member names, with SwitchBallFirstTime the exception.
/// </summary>
public class Keys
{
	public const string HintDisabled = "hntdis";
	public const string MaxLevelCompleded = "mlc";
	public const string AllStarsString = "ass";
	public const string Currency = "cur";
	public const string BundleBought = "bbndl";
	public const string LevelStars = "lsta";
	public const string LevelScore = "lsco";
	public const string UserRated = "urgm";
	public const string MainScreenCount = "msc";
	public const string GameOverCount = "goc";
	public const string PressedBoost = "prsbost";
	public const string StartSet = "strted";
	public const string ShowObjectivesFinger = "objfinger";
	public const string DidInstall = "ddinst";
	public const string SpecialOfferActive = "specof";
	public const string SwitchBallFirstTime = "SwitchBallFirstTime";
	public const string LastGameWon = "lstgmwn";
	public const string LastGiftLevel = "giftlvl";

	public const string WinBringDown="winBringd";

	public const string InstallTime = "instme";
	public const string SpecialOfferTime = "offertime";
	public const string SpinTime = "spintime";
	public const string NoAds = "noads";
	public const string StartGameBoost = "sgboost";
	public const string LoseCount = "looscou";
	public const string LoseLevel = "looslvl";
	public const string TutorialSeenType = "tutsen";
	public const string RetentionDay = "retd";
	public const string RetentionWeek = "retw";
    public const string ZeroLivesStamp = "zls";
}
