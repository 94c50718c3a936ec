/*
 * Loads and shows Google Mobile Ads interstitial and rewarded ads through static state that
 * AdManager shares with the callback classes below. A load call initializes MobileAds and requests
 * an ad. Its load callback stores the ad in interstitial or rewarded and attaches a dismissal
 * listener. Each dismissal disposes the shown ad, clears the field and starts the next load. When
 * the user earns a reward during a rewarded ad, rewardedAward is set. With activeAd false, every
 * method does nothing and isRewardedLoaded returns false.
 */
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.Rewarded;
using System;
using Android.OS;
using Android;
using Android.Gms.Ads.Interstitial;

namespace EverCrawl {
    public static class AdManager
    {
        /// <summary>
        /// Only InterstitialLoadCallback sets this; it is null until a load succeeds and again
        /// after each dismissal until the next ad arrives.
        /// </summary>
        public static InterstitialAd interstitial;
        /// <summary>
        /// Every public method here checks this switch first.
        /// </summary>
        public static bool activeAd = true;
        public static string interstitialAdID = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        public static RewardedAd rewarded;
        /// <summary>
        /// RewardedRewardListener sets this to true when the user earns a reward; nothing in this
        /// file clears it, so the code that reads it must reset it.
        /// </summary>
        public static bool rewardedAward = false;
        public static string rewardedAdID = "YOUR_REWARDED_AD_UNIT_ID";
        public static void loadInterstitialAd()
        {
            if (AdManager.activeAd)
            {
                // Initialization runs on every load request and uses the MonoGame activity as the
                // context.
                MobileAds.Initialize(Microsoft.Xna.Framework.Game.Activity);
                var adRequest = new AdRequest.Builder().Build();
                InterstitialAd.Load(Microsoft.Xna.Framework.Game.Activity, interstitialAdID, adRequest, new InterstitialLoadCallback());
            }
        }
        public static void showInterstitialAd()
        {
            if (AdManager.activeAd)
            {
                if (AdManager.interstitial != null)
                {
                    AdManager.interstitial.Show(Microsoft.Xna.Framework.Game.Activity);
                }
                else
                {
                    System.Console.WriteLine("The interstitial ad wasn't ready yet.");
                }
            }
        }
        public static void requestNewInterstitial()
        {
            if (AdManager.activeAd)
            {
                AdManager.interstitial.Dispose();
                AdManager.interstitial = null;
                loadInterstitialAd();
            }
        }
        public static void loadRewardedAd()
        {
            if (AdManager.activeAd)
            {
                MobileAds.Initialize(Microsoft.Xna.Framework.Game.Activity);
                var adRequest = new AdRequest.Builder().Build();
                RewardedAd.Load(Microsoft.Xna.Framework.Game.Activity, AdManager.rewardedAdID, adRequest, new RewardedLoadCallback());
            }
        }
        /// <summary>
        /// Returns true only when ads are enabled and RewardedLoadCallback has delivered a rewarded
        /// ad that has not yet been dismissed.
        /// </summary>
        public static bool isRewardedLoaded()
        {
            if (AdManager.activeAd)
            {
                if (AdManager.rewarded != null)
                {                    
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            } 
        }
        public static void showRewardedAd()
        {
            if (AdManager.activeAd)
            {
                if(AdManager.rewarded != null)
                {
                    // A new reward listener is passed on each show. The reward arrives through it,
                    // while the dismissal arrives through the RewardedListener attached at load
                    // time.
                    AdManager.rewarded.Show(Microsoft.Xna.Framework.Game.Activity, new RewardedRewardListener());
                }
                else
                {
                    System.Console.WriteLine("The interstitial ad wasn't ready yet.");
                }
            }            
        }
        /// <summary>
        /// RewardedListener calls this after dismissal. It frees the shown ad and clears the field,
        /// so isRewardedLoaded reports false while the next ad loads.
        /// </summary>
        public static void requestNewRewarded()
        {
            if (AdManager.activeAd)
            {
                AdManager.rewarded.Dispose();
                AdManager.rewarded = null;
                loadRewardedAd();
            }            
        }
    }
    public class RewardedRewardListener : Java.Lang.Object, Android.Gms.Ads.IOnUserEarnedRewardListener
    {
        #region IOnUserEarnedRewardListener implementation
        public void OnUserEarnedReward(IRewardItem p0)
        {
            AdManager.rewardedAward = true;
        }
        #endregion

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
    public class RewardedListener : Android.Gms.Ads.FullScreenContentCallback
    {
        public override void OnAdDismissedFullScreenContent()
        {
            System.Console.WriteLine("Ad Dismissed");
            AdManager.requestNewRewarded();
        }
    }
    public class RewardedLoadCallback : RewardedCallback
    {
        public override void OnAdLoaded(RewardedAd rewardedAd)
        {            
            AdManager.rewarded = rewardedAd;
            rewardedAd.FullScreenContentCallback = new RewardedListener();
            base.OnAdLoaded(rewardedAd);
        }
        /// <summary>
        /// A failed load only calls the base; rewarded stays null, so showRewardedAd logs and
        /// returns, and no new load is started here.
        /// </summary>
        public override void OnAdFailedToLoad(LoadAdError p0)
        {
            base.OnAdFailedToLoad(p0);
        }
    }
    public class InterstitialListener : Android.Gms.Ads.FullScreenContentCallback
    {
        public override void OnAdDismissedFullScreenContent()
        {
            System.Console.WriteLine("Ad Dismissed");
            AdManager.requestNewInterstitial();
        }
    }
    public class InterstitialLoadCallback : InterstitialCallback
    {
        public override void OnAdLoaded(Android.Gms.Ads.Interstitial.InterstitialAd interstitialAd)
        {
            AdManager.interstitial = interstitialAd;
            interstitialAd.FullScreenContentCallback = new InterstitialListener();
            base.OnAdLoaded(interstitialAd);
        }
        public override void OnAdFailedToLoad(LoadAdError p0)
        {
            base.OnAdFailedToLoad(p0);
        }
    }
}
