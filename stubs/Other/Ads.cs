// Stand-in for the ads plugin (the game's AdmobManager and Google Mobile Ads' CustomNativeTemplateAd): shows no ads.
public class AdmobManager
{
    // Recreated by Host.Reset.
    public static AdmobManager instance = new AdmobManager();

    // Host/test view: whether the banner and the interstitial were destroyed.
    public bool BannerDestroyed { get; private set; }
    public bool InterstitialDestroyed { get; private set; }

    public void DestroyBanner() => BannerDestroyed = true;

    public void DestroyInterstitial() => InterstitialDestroyed = true;
}

namespace GoogleMobileAds.Api
{
    public class CustomNativeTemplateAd
    {
    }
}
