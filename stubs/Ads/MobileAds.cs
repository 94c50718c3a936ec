// Stand-in for Google's mobile ad service (Android.Gms.Ads). No ad network is reached: a load
// hands its callback a stand-in ad at once, and showing an ad prints a line that it was shown,
// then reports the ad dismissed; a rewarded ad first tells its listener that the reward was
// earned.
using System;
using Android.Content;
using Android.Gms.Ads.Rewarded;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        public static void Initialize(Context context) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class LoadAdError { }

    public abstract class FullScreenContentCallback
    {
        public virtual void OnAdDismissedFullScreenContent() { }
    }

    public interface IOnUserEarnedRewardListener
    {
        void OnUserEarnedReward(IRewardItem reward);
    }

    /// <summary>What the stand-in ads share: showing them and disposing of them.</summary>
    public abstract class StandInAd
    {
        public FullScreenContentCallback FullScreenContentCallback { get; set; }

        protected void ShowAd(string kind)
        {
            Console.WriteLine("stand-in " + kind + " ad shown");
            FullScreenContentCallback?.OnAdDismissedFullScreenContent();
        }

        public void Dispose() { }
    }
}

namespace Android.Gms.Ads.Interstitial
{
    public abstract class InterstitialCallback
    {
        public virtual void OnAdLoaded(InterstitialAd interstitialAd) { }
        public virtual void OnAdFailedToLoad(LoadAdError error) { }
    }

    public class InterstitialAd : StandInAd
    {
        public static void Load(Context context, string adUnitId, AdRequest request, InterstitialCallback callback)
        {
            callback.OnAdLoaded(new InterstitialAd());
        }

        public void Show(Android.App.Activity activity) => ShowAd("interstitial");
    }
}

namespace Android.Gms.Ads.Rewarded
{
    public interface IRewardItem { }

    public abstract class RewardedCallback
    {
        public virtual void OnAdLoaded(RewardedAd rewardedAd) { }
        public virtual void OnAdFailedToLoad(LoadAdError error) { }
    }

    public class RewardedAd : StandInAd
    {
        class Reward : IRewardItem { }

        public static void Load(Context context, string adUnitId, AdRequest request, RewardedCallback callback)
        {
            callback.OnAdLoaded(new RewardedAd());
        }

        public void Show(Android.App.Activity activity, IOnUserEarnedRewardListener listener)
        {
            listener.OnUserEarnedReward(new Reward());
            ShowAd("rewarded");
        }
    }
}
