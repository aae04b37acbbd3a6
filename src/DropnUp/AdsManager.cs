/*
 * Runs banner, interstitial and rewarded video ads through the Google Mobile Ads SDK with
 * mediation. Remote-config values and the player's saved data decide whether and when ads may
 * appear. Initialisation follows each social sign-in, or happens lazily on the first show. It
 * creates the ad objects and starts loading them. Game moments (game over enter or leave, restart)
 * decide whether an interstitial is shown and tell their callback whether it was. Showing a
 * full-screen ad pauses music and sets time scale to 0 on the next frame; the SDK close callbacks
 * restore both, update player stats and raise EventManager events.
 */
using System;
using CodeStage.AntiCheat.Storage;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.AdColony;
using GoogleMobileAds.Api.Mediation.AppLovin;
using GoogleMobileAds.Api.Mediation.IronSource;
using GoogleMobileAds.Api.Mediation.UnityAds;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DropnUp {
    /// <summary>
    /// Awake stores this component in Instance, which IAPManager uses to reach it; the last
    /// instance to awaken replaces any earlier one.
    /// </summary>
    public class AdsManager : MonoBehaviour {
        //
        // Properties
        //

        public static AdsManager Instance { get; private set; }

        /// <summary>
        /// The remote value is in minutes and is read each time the property is used, e.g. 3
        /// becomes 180 seconds.
        /// </summary>
        private float minInterstitialInterval => RemoteConfig.GetFloat ("ads_interstitial_minInterval") * 60; // seconds
        /// <summary>
        /// Also minutes turned into seconds; it is compared against Time.time, which is game time
        /// since startup.
        /// </summary>
        private float minInterstitialSessionLength => RemoteConfig.GetFloat ("ads_interstitial_minSessionLength") * 60; // seconds
        /// <summary>
        /// Every key getter reads the iOS entry of its PlatformKey on iOS, else the Android entry.
        /// </summary>
        public string AppKey => appKeys.Current;
        public string BannerKey => bannerKeys.Current;
        public string InterstitialKey => interstitialKeys.Current;
        public string RewardedKey => rewardedKeys.Current;
        public bool IsShowingBanner { get; private set; }
        public bool HasBannerLoaded { get; private set; }
        /// <summary>
        /// True only when an InterstitialAd exists and the SDK reports it loaded; a shown
        /// interstitial is replaced by PrepareInterstitial on close.
        /// </summary>
        public bool HasInterstitial => interstitial != null && interstitial.IsLoaded ();
        /// <summary>
        /// Reading this property has side effects: when no video is ready it may count an
        /// unavailable stat, and it starts a load either way, so a check also works as a request.
        /// </summary>
        public bool HasRewardedAd {
            get {
                bool available = rewarded != null && rewarded.IsLoaded ();
                if (autoManageStats && !available) {
                    Player.Instance.data.rewardedStats.unavailable++;
                }

                // The value returned is the state before this new load, so a caller sees false
                // until a later check.
                if (rewarded == null) {
                    PrepareRewarded ();
                } else if (!rewarded.IsLoaded ()) {
                    // LoadRewarded ignores calls within 5 seconds of the last request, so repeated
                    // checks do not flood the SDK.
                    LoadRewarded ();
                }

                return available;
            }
        }
        /// <summary>
        /// Ads stay off after the remove-ads purchase and until ads_minGamesPlayed games are
        /// played, e.g. with 3, games 0 to 2 show none.
        /// </summary>
        public bool ShowAds => !Player.Instance.data.hasRemovedAds && Player.Instance.data.gamesPlayed >= MinGamesPlayed;
        /// <summary>
        /// True once the minimum session length has passed and the last interstitial (or rewarded
        /// reset) was within the last 60 seconds of game time.
        /// </summary>
        public bool HasRecentlyShownInterstitial => Time.time > minInterstitialSessionLength && Time.time - lastInterstitialTime < 60;
        public bool resetInterstitialIntervalOnRewardedAd => RemoteConfig.GetBool ("ads_interstitial_resetIntervalOnRewardedAd");
        public bool skipInterstitialOnExtraLife => RemoteConfig.GetBool ("ads_interstitial_skipOnExtraLife");
        public int MinGamesPlayed => RemoteConfig.GetInt("ads_minGamesPlayed");
        public bool IsNetworkConnected => NPBinding.NetworkConnectivity.IsConnected;

        //
        // Properties - Private
        //

        private bool initialized;
        /// <summary>
        /// Set when ShowBanner is called before a banner has loaded; OnBannerLoaded then calls
        /// ShowBanner again.
        /// </summary>
        private bool showBannerWhenLoaded;
        /// <summary>
        /// Game time of the last interstitial, or of the last rewarded video when the reset option
        /// is on; 0 means none yet.
        /// </summary>
        private float lastInterstitialTime;
        private bool hasCompletedReward;
        /// <summary>
        /// Set when the player leaves the app from an interstitial; it is reported to analytics on
        /// close and cleared only when a completion callback is waiting.
        /// </summary>
        private bool hasEngagedAd;
        public BannerView banner;
        public InterstitialAd interstitial;
        /// <summary>
        /// Stored by ShowInterstitial and called with true by OnInterstitialClosed.
        /// </summary>
        private Action<bool> _onInterstitialCompleted;
        public RewardBasedVideoAd rewarded;
        /// <summary>
        /// Real time of the last rewarded load request, 0 before any; drives the 5-second throttle.
        /// </summary>
        private float lastRewardedLoaded;

        //
        // Variables
        //

        [FoldoutGroup ("Setup", 0)]
        [Tooltip ("The app key as indicated in the advertisement platform.")]
        public PlatformKey appKeys;
        [FoldoutGroup ("Setup", 0)]
        public PlatformKey bannerKeys;
        [FoldoutGroup ("Setup", 0)]
        public PlatformKey interstitialKeys;
        [FoldoutGroup ("Setup", 0)]
        public PlatformKey rewardedKeys;

        [FoldoutGroup ("Banners", 0)]
        [LabelText ("Position")]
        [Tooltip ("The position to show the banner ads in the game.")]
        public AdPosition bannerPosition;

        [FoldoutGroup ("Interstitials", 0)]
        [LabelText ("Presentation Moment")]
        [Tooltip ("The moment when interstitials should be presented (only one is currently supported).")]
        public AdMoment InterstitialMoment;
        [FoldoutGroup ("Interstitials", 0)]
        [Tooltip ("Whether to handle game restarts as if the game has ended and an interstitial should be shown.")]
        public bool treatGameRestartAsMoment;
        [FoldoutGroup ("Interstitials", 0)]
        [Tooltip ("Whether to automatically award an extra life every time an interstitial is shown at the end of a game.")]
        public bool grantExtraLifeOnInterstitialShown = true;

        [FoldoutGroup ("Settings", 0)]
        public bool autoCacheAds = true;
        [FoldoutGroup ("Settings", 0)]
        [Tooltip ("Whether it should automatically manage the ad stats linked to the player data, such as the number of time he watched an ad.")]
        public bool autoManageStats = true;
        [FoldoutGroup ("Settings", 0)]
        [Range(0, 1f)]
        [Tooltip ("The volume to set while showing video ads.")]
        public float videoAdsVolume = .33f;


        [Serializable]
        public struct PlatformKey {
            public string Android, iOS;
            /// <summary>
            /// The editor and every non-iPhone platform get the Android key.
            /// </summary>
            public string Current => Application.platform == RuntimePlatform.IPhonePlayer ? iOS : Android;
        }


        //
        // Methods - Events
        //

        private void Awake () {
            Instance = this;
        }

        private void OnEnable () {
            // Subscribed while enabled and removed in OnDisable, so a disabled manager does not
            // react to sign-ins.
            EventManager.Instance.OnSocialAuthCompleted += OnSocialAuthCompleted;
        }

        private void OnDisable () {
            EventManager.Instance.OnSocialAuthCompleted -= OnSocialAuthCompleted;
        }

        /// <summary>
        /// Every completed sign-in, successful or not, runs InitializeAds, so a second sign-in
        /// initialises again.
        /// </summary>
        public void OnSocialAuthCompleted (bool success) {
            InitializeAds ();
        }

        public void OnGameRestarting (Action<bool> onCompleted = null) {
            // A restart counts as the game-over-enter moment only when treatGameRestartAsMoment is
            // set.
            if (treatGameRestartAsMoment && WillShowInterstitial (AdMoment.GameOverEnter)) {
                ShowInterstitial (onCompleted);
            } else {
                // Without a show, an interstitial is still prepared, if none exists, so one can be
                // ready for the next moment.
                if (interstitial == null && ShowAds) {
                    PrepareInterstitial ();
                }

                onCompleted?.Invoke (false);
            }
        }

        public void OnGameOverEnter (Action<bool> onCompleted = null) {
            // When an interstitial is shown, the callback is kept for OnInterstitialClosed;
            // otherwise it fires with false, as in the other moment handlers.
            if (WillShowInterstitial (AdMoment.GameOverEnter)) {
                ShowInterstitial (onCompleted);
                return;
            }

            if (ShowAds) {
                // The consent dialog appears 1.5 seconds later through MEC timing, and only while
                // the player has not answered it before.
                if (!Player.Instance.data.hasSeenGDPR) {
                    _ = MEC.Timing.CallDelayed (1.5f, () => {
                        RequestGDPRConsent ();
                    });
                }

                if (interstitial == null) {
                    PrepareInterstitial ();
                }
            }

            onCompleted?.Invoke (false);
        }

        public void OnGameOverLeave (Action<bool> onCompleted = null) {
            // Same pattern as the restart handler: show if allowed, else make sure an interstitial
            // is loading and answer false.
            if (WillShowInterstitial (AdMoment.GameOverLeave)) {
                ShowInterstitial (onCompleted);
            } else {
                if (interstitial == null && ShowAds) {
                    PrepareInterstitial ();
                }

                onCompleted?.Invoke (false);
            }
        }

        /// <summary>
        /// Builds the request used for banners and interstitials, and pushes the current consent to
        /// the mediation networks on every build.
        /// </summary>
        private AdRequest RequestAd () {
            AdRequest.Builder builder = new AdRequest.Builder ();
            builder.AddTestDevice ("SIMULATOR");
            builder.AddTestDevice ("F949AE5DC49068BF7DF19DF248575314"); //Pixel 4
            builder.AddTestDevice ("68091926e95af46a0e04a463dd4e3676");
            // Without accepted consent the request asks for non-personalised ads through the npa
            // extra.
            if (!Player.Instance.data.acceptedGDPR) {
                builder.AddExtra ("npa", "1");
            }

            AppLovin.SetHasUserConsent (Player.Instance.data.acceptedGDPR);
            IronSource.SetConsent (Player.Instance.data.acceptedGDPR);
            AdColonyMediationExtras extras = new AdColonyMediationExtras ();
            // AdColony always gets GDPR marked as required, with "1" for accepted and "0"
            // otherwise.
            extras.SetGDPRRequired (true);
            extras.SetGDPRConsentString (Player.Instance.data.acceptedGDPR ? "1" : "0");

            builder.AddMediationExtras (extras);

            return builder.Build ();
        }

        /// <summary>
        /// The SDK starts with the app key, and the video volume is set before any ad loads.
        /// Rewarded video is prepared regardless of ShowAds; banners and interstitials only while
        /// ads are on.
        /// </summary>
        public void InitializeAds () {
            MobileAds.Initialize (AppKey);
            MobileAds.SetApplicationVolume (videoAdsVolume);
            AppLovin.Initialize ();
            ApplyGDPRConsent (Player.Instance.data.acceptedGDPR);

            PrepareRewarded ();
            if (ShowAds) {
                PrepareBanner ();
                PrepareInterstitial ();
            }

            // Set last, so ShowBanner and ShowInterstitial treat the manager as uninitialised
            // until all steps above have run.
            initialized = true;
        }

        /// <summary>
        /// Acts only on a showing banner; interstitial and rewarded objects are left in place, and
        /// ShowAds then blocks their use.
        /// </summary>
        public void DestroyAds () {
            if (IsShowingBanner) {
                IsShowingBanner = false;

                if (banner != null) {
                    banner.Destroy ();
                    banner = null;
                    EventManager.Trigger_OnAdClosed (AdType.Banner);
                }
            }
        }

        //
        // Methods - Banners
        //

        private void PrepareBanner () {
            // A banner made before is destroyed, so its native view is not left behind.
            banner?.Destroy ();
            // The banner is created at the configured position and loads at once.
            banner = new BannerView (BannerKey, AdSize.SmartBanner, bannerPosition);
            banner.LoadAd (RequestAd ());

            // It stays hidden while loading unless a banner is already on screen.
            if (!IsShowingBanner) {
                banner.Hide ();
            }

            banner.OnAdOpening += OnBannerClicked;
            banner.OnAdLoaded += OnBannerLoaded;
            banner.OnAdFailedToLoad += OnBannerFailedToLoad;
        }

        public void ShowBanner () {
            // A banner already on screen or an open GameTip makes this a no-op.
            if (IsShowingBanner || GameTip.IsShowing) {
                return;
            }

            // With ads off or no network the flag is cleared, although no banner is destroyed
            // here.
            if (!ShowAds || !IsNetworkConnected) {
                IsShowingBanner = false;
                return;
            }

            // The first call may run full initialisation, which builds the banner; later calls
            // rebuild one removed by HideBanner.
            if (!initialized) {
                InitializeAds ();
            } else if (banner == null) {
                PrepareBanner ();
            }

            // HasBannerLoaded stays true once any banner has loaded, so a banner just rebuilt is
            // shown at once while its own load runs.
            if (HasBannerLoaded) {
                banner.Show ();
                IsShowingBanner = true;

                if (autoManageStats) {
                    Player.Instance.data.bannerStats.viewed++;
                }

                EventManager.Trigger_OnAdShowing (AdType.Banner);
            } else {
                // The banner is asked to load again, and OnBannerLoaded calls this method once it
                // arrives.
                showBannerWhenLoaded = true;
                banner.LoadAd (RequestAd ());
            }
        }

        /// <summary>
        /// Hiding destroys the banner rather than calling Hide, so the next ShowBanner builds a new
        /// one; the return value says whether a banner was removed.
        /// </summary>
        public bool HideBanner () {
            if (IsShowingBanner) {
                banner.Destroy ();
                banner = null;

                IsShowingBanner = false;
                EventManager.Trigger_OnAdClosed (AdType.Banner);
                return true;
            }

            return false;
        }

        private void OnBannerClicked (object sender, EventArgs args) {
            if (autoManageStats) {
                Player.Instance.data.bannerStats.engaged++;
            }
        }

        private void OnBannerLoaded (object sender, EventArgs args) {
            HasBannerLoaded = true;

            if (showBannerWhenLoaded) {
                ShowBanner ();
            }
        }

        private void OnBannerFailedToLoad (object sender, AdFailedToLoadEventArgs args) {
            // HideBanner does nothing unless the banner was showing, so the failure is only
            // counted in that case.
            HideBanner ();

            if (autoManageStats) {
                Player.Instance.data.bannerStats.unavailable++;
            }
        }

        /// <summary>
        /// Gives the banner's height in world units at depth z, or 0 without a shown banner.
        /// </summary>
        public float BannerWorldHeight (float z) {
            if (!IsShowingBanner || banner == null) {
                return 0;
            }

            // A nonzero z is a world depth turned into screen depth, while 0 is used as is.
            if (z != 0) {
                z = System.MainCamera.WorldToScreenPoint (new Vector3 (0, 0, z)).z;
            }

            // The height is the world y difference between screen y 0 and y BannerPixelHeight at
            // the same depth.
            return System.MainCamera.ScreenToWorldPoint (new Vector3 (0, BannerPixelHeight, z)).y -
                System.MainCamera.ScreenToWorldPoint (new Vector3 (0, 0, z)).y;
        }

        public float BannerPixelHeight {
            get {
                if (!IsShowingBanner || banner == null) {
                    return 0;
                }

                // A fixed 50 pixels whenever a banner is shown, whatever the screen.
                return 50;
            }
        }

        //
        // Methods - Interstitials
        //

        public void PrepareInterstitial () {
            // Each call replaces the field with a fresh ad and load, with handlers attached to the
            // new object only.
            if (!ShowAds) {
                return;
            }

            interstitial = new InterstitialAd (InterstitialKey);
            interstitial.LoadAd (RequestAd ());

            interstitial.OnAdClosed += OnInterstitialClosed;
            interstitial.OnAdLoaded += OnInterstitialLoaded;
            interstitial.OnAdFailedToLoad += OnInterstitialFailedToLoad;
            interstitial.OnAdLeavingApplication += OnInterstitialClicked;
        }

        public void ShowInterstitial (Action<bool> onCompleted = null) {
            // Every early exit calls the callback with false, so the caller always gets one
            // answer.
            if (!ShowAds || !IsNetworkConnected) {
                onCompleted?.Invoke (false);
                return;
            }

            // If not yet initialised, initialisation starts; either way an interstitial that is not
            // loaded yet answers false.
            if (!initialized) {
                InitializeAds ();
            }

            if (!HasInterstitial) {
                onCompleted?.Invoke (false);
                return;
            }

            // The callback waits for OnInterstitialClosed, which calls it with true.
            _onInterstitialCompleted = onCompleted;

            EventManager.Trigger_OnAdShowing (AdType.Interstitial);
            HideBanner ();
            // The event and banner removal happen now; pausing, freezing time and the actual Show
            // wait one frame.
            System.RunOnNextFrame (() => {
                Music.Pause ();
                Time.timeScale = 0;
                interstitial.Show ();
            });
            // Recorded at call time, which starts both the interval and the recent-show window.
            lastInterstitialTime = Time.time;
        }

        /// <summary>
        /// All conditions must hold: the configured moment, the player's hasPowerUps flag, both
        /// time limits, a loaded ad, and no extra life when the skip option is on.
        /// </summary>
        public bool WillShowInterstitial (AdMoment moment) {
            return InterstitialMoment.Equals (moment)
                && Player.Instance.data.hasPowerUps
                && HasReachedMinInterstitialInterval
                && HasReachedMinInterstitialSessionTime
                && HasInterstitial
                && (!skipInterstitialOnExtraLife || !Board.instance.isExtraLife);
        }

        /// <summary>
        /// A value of 0 means none yet, so the first interstitial waits only for session length;
        /// e.g. with an interval of 180 s and the last at 100 s, the next is allowed after 280 s.
        /// </summary>
        public bool HasReachedMinInterstitialInterval => lastInterstitialTime == 0 || Time.time - lastInterstitialTime > minInterstitialInterval;
        public bool HasReachedMinInterstitialSessionTime => Time.time >= minInterstitialSessionLength;

        private void OnInterstitialClicked (object sender, EventArgs args) {
            hasEngagedAd = true;

            if (autoManageStats) {
                Player.Instance.data.interstitialStats.engaged++;
            }
        }

        private void OnInterstitialClosed (object sender, EventArgs args) {
            if (autoManageStats) {
                Player.Instance.data.interstitialStats.viewed++;
            }

            // Undoes the pause done in ShowInterstitial before callbacks run.
            Time.timeScale = 1;
            Music.Play ();

            DropnUpAnalytics.OnInterstitialViewed (hasEngagedAd);

            if (_onInterstitialCompleted != null) {
                hasEngagedAd = false;
                _onInterstitialCompleted.Invoke (true);
            }

            EventManager.Trigger_OnAdClosed (AdType.Interstitial);

            if (Instance.autoCacheAds) {
                // An InterstitialAd shows once, so a new one is made and loaded for the next show.
                PrepareInterstitial ();
            }
        }

        private void OnInterstitialLoaded (object sender, EventArgs args) { }

        private void OnInterstitialFailedToLoad (object sender, AdFailedToLoadEventArgs args) {
            // Counted only when no loaded interstitial remains and the player exists.
            if (autoManageStats && (interstitial == null || !interstitial.IsLoaded ()) && Player.Instance != null) {
                Player.Instance.data.interstitialStats.unavailable++;
            }

            DropnUpAnalytics.SendEvent ("ad_load_interstitial_fail", new Firebase.Analytics.Parameter[] { new Firebase.Analytics.Parameter ("description", args.Message) });
        }


        //
        // Methods - Rewarded
        //

        private void PrepareRewarded () {
            // RewardBasedVideoAd.Instance is one shared object, so rewarded stores the same ad on
            // every call.
            rewarded = RewardBasedVideoAd.Instance;
            // The ad is one shared object, so handlers added by an earlier call are removed first.
            rewarded.OnAdRewarded -= OnRewardCompleted;
            rewarded.OnAdClosed -= OnRewardClosed;
            rewarded.OnAdFailedToLoad -= OnRewardFailedToLoad;
            rewarded.OnAdRewarded += OnRewardCompleted;
            rewarded.OnAdClosed += OnRewardClosed;
            rewarded.OnAdFailedToLoad += OnRewardFailedToLoad;

            LoadRewarded ();
        }

        public void LoadRewarded () {
            // Skipped when there is no ad object, one is already loaded, or a request went out
            // under 5 seconds ago.
            if (rewarded == null || rewarded.IsLoaded () || HasRecentlyRequestedRewardedAd) {
                return;
            }

            AdRequest.Builder request = new AdRequest.Builder ();
            // Unlike RequestAd, this request carries no mediation extras or test devices; without
            // accepted consent it still asks for non-personalised ads.
            if (!Player.Instance.data.acceptedGDPR) {
                request.AddExtra ("npa", "1");
            }
            AdRequest adRequest = request.Build ();
            rewarded.LoadAd (adRequest, RewardedKey);
            // Real time is used because time scale is 0 while an ad plays.
            lastRewardedLoaded = Time.realtimeSinceStartup;
        }

        private Action OnRewardGranted;
        private Action OnRewardCancelled;

        /// <summary>
        /// E.g. a request at 12.0 s real time blocks further ones until 17.0 s.
        /// </summary>
        public bool HasRecentlyRequestedRewardedAd => lastRewardedLoaded > 0 && Time.realtimeSinceStartup - lastRewardedLoaded < 5;

        /// <summary>
        /// A new call replaces any waiting success and fail pair; loading is not checked here.
        /// </summary>
        public void ShowRewardedAd (Action onSuccess, Action onFail) {
            OnRewardGranted = onSuccess;
            OnRewardCancelled = onFail;

            EventManager.Trigger_OnAdShowing (AdType.Rewarded);
            HideBanner ();
            System.RunOnNextFrame (() => {
                Music.Pause ();
                Time.timeScale = 0;
                rewarded.Show ();
            });

            // With this option on, a rewarded video also restarts the interstitial interval.
            if (resetInterstitialIntervalOnRewardedAd) {
                lastInterstitialTime = Time.time;
            }
        }

        private void OnRewardCompleted (object sender, Reward reward) {
            // Only a flag here; OnRewardClosed decides which callback runs.
            hasCompletedReward = true;

            if (autoManageStats) {
                Player.Instance.data.rewardedStats.completed++;
            }
        }

        private void OnRewardClosed (object sender, EventArgs args) {
            // Time scale returns at once; music, callbacks and reloading follow 0.1 s later.
            Time.timeScale = 1;
            System.ScheduleAction (.1f, () => {
                Music.Play ();

                // A reward granted before closing runs the success callback, while closing early
                // runs the fail callback.
                if (hasCompletedReward) {
                    OnRewardGranted?.Invoke ();
                } else {
                    OnRewardCancelled?.Invoke ();
                }

                // The pair is used once, so a later load failure does not run it again.
                OnRewardGranted = null;
                OnRewardCancelled = null;

                LoadRewarded ();
                EventManager.Trigger_OnAdClosed (AdType.Rewarded);
                // Cleared last, after the callback has read it.
                hasCompletedReward = false;
            });
        }

        private void OnRewardFailedToLoad (object sender, AdFailedToLoadEventArgs args) {
            // A load failure counts as cancelling any pending rewarded request, which then ends.
            OnRewardCancelled?.Invoke ();
            OnRewardGranted = null;
            OnRewardCancelled = null;

            // The Player.Instance check lets a load failure arrive when no player exists.
            if (autoManageStats && Player.Instance != null) {
                Player.Instance.data.rewardedStats.unavailable++;
            }

            hasCompletedReward = false;
        }


        //
        // Methods - GDPR
        //

        private void RequestGDPRConsent () {
            string[] buttons = new [] {
                I2.Loc.ScriptLocalization.GDPR_Consent_Button.Deny,
                I2.Loc.ScriptLocalization.GDPR_Consent_Button.Accept
            };
            buttons = new [] {
                I2.Loc.ScriptLocalization.GDPR_Consent_Button.Accept,
                I2.Loc.ScriptLocalization.GDPR_Consent_Button.Deny
            };

            // The pressed label is compared with the localised Accept text, so any other button
            // counts as denial.
            NPBinding.UI.ShowAlertDialogWithMultipleButtons (
                I2.Loc.ScriptLocalization.GDPR_Consent.Title,
                I2.Loc.ScriptLocalization.GDPR_Consent.Message,
                buttons,
                buttonPressed => SetGDPRConsent(buttonPressed.Equals(I2.Loc.ScriptLocalization.GDPR_Consent_Button.Accept))
            );
        }

        private void SetGDPRConsent (bool accepted) {
            // hasSeenGDPR stops OnGameOverEnter from asking again.
            Player.Instance.data.hasSeenGDPR = true;
            Player.Instance.data.acceptedGDPR = accepted;
            // Unity Ads gets the choice now; the other networks get it on the next RequestAd.
            ApplyGDPRConsent (accepted);
        }

        private void ApplyGDPRConsent (bool accepted) {
            // Only Unity Ads is set here; AppLovin, IronSource and AdColony get consent in
            // RequestAd.
            UnityAds.SetGDPRConsentMetaData (accepted);
        }
    }
}
