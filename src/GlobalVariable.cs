/// <summary>
/// Static ad settings read across the game: two ad unit IDs and the interstitial interval.
/// </summary>
public static class GlobalVariable
{
    public static string interadmob = "YOUR_ADMOB_INTERSTITIAL_ID";
    public static string rewardedvideo = "YOUR_ADMOB_REWARDED_VIDEO_ID";
    // Seconds between two interstitials.
    public static float timerad = 60;
}
