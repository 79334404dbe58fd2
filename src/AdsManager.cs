/// <summary>
/// Forwards banner and interstitial ad requests to the ad network by format name.
/// </summary>
public class AdsManager
{
    public static void ShowBannerAd()
    {
        AdNetwork.Show("banner");
    }

    public static void ShowInterstitialAd()
    {
        AdNetwork.Show("interstitial");
    }
}
