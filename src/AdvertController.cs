/*
 * Shows Unity Ads video adverts and reacts to how they end. Start decides test mode and begins a
 * delayed initialization. ShowAdvert either plays a normal or rewarded video or, when ads are not
 * ready, retries initialization and reports failure to its callback at once. The default callback
 * shows a thank-you dialog that grants points, or an error dialog, and then clears the input
 * controller's advert flag that ShowAdvert set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using System;

public class AdvertController : MonoInjector<AdvertController>
{
    #region variables
    bool testMode = false;
    public bool isInitialized;

    const string videoAd = "video";
    const string rewardedAd = "rewardedVideo";
    #endregion
    #region monobehaviour functions
    void Awake()
    {
        MonoInjector<AdvertController>.RegisterInjection(this);
    }
    void InitializeAdvertisement()
    {
        StartCoroutine(initializeDelayed());
    }

    /// <summary>
    /// Initializes only if the ping has completed after two seconds, so ads are set up only when
    /// the network answered quickly; isInitialized keeps repeated calls from initializing twice.
    /// </summary>
    IEnumerator initializeDelayed()
    {
        Ping ping = new Ping("8.8.8.8");
        yield return new WaitForSeconds(2f);
        if (ping.isDone)
        {
            if (!isInitialized)
            {
                Advertisement.Initialize("YOUR_GAME_ID", testMode);
                isInitialized = true;
            }
        }
    }

    /// <summary>
    /// testMode is decided here, before the first initialization reads it.
    /// </summary>
    void Start()
    {
        if (Application.version.Contains("dev"))
        {
            testMode = true;
        }
        InitializeAdvertisement();
    }
    #endregion
    public void ShowAdvert()
    {
        ShowAdvert(false, delegate (ShowResult result)
        {
            DefaultAfterAdvert(result);
        });
    }

    public void ShowAdvert(bool isRewarded, Action<ShowResult> call)
    {
        // Set before anything plays; DefaultAfterAdvert clears it again, but a caller-supplied
        // callback does not get that step here.
        MonoInjector<InputController>.main.offFocusBecauseAdvert = true;
        if (Advertisement.IsReady())
        {
            var options = new ShowOptions
            {
                resultCallback = call
            };
            Advertisement.Show(isRewarded ? rewardedAd : videoAd, options);
        }
        else
        {
            // When ads are not ready, initialization is retried for next time and Failed is
            // reported right away instead of waiting.
            InitializeAdvertisement();
            call(ShowResult.Failed);
        }
    }

    void DefaultAfterAdvert(ShowResult result)
    {
        // Skipped results match no case, so no dialog is shown, but the focus flag is still
        // cleared.
        switch (result)
        {
            case ShowResult.Finished:
                ShowThanks();
                break;
            case ShowResult.Failed:
                ShowError();
                break;
        }
        MonoInjector<InputController>.main.offFocusBecauseAdvert = false;
    }

    public void ShowThanks()
    {   
        // Reward is 2% of current points plus 1000, fixed when the dialog is built; e.g. 50000
        // points gives 1000 + 1000 = 2000, credited only when the accept button is pressed.
        ScalableInt pointsToAdd = MonoInjector<MainController>.main.playerRBPoints * 0.02m + ScalableInt.Set(1000u);
        MonoInjector<ViewController>.main.PushInterstitial(new Interstitial(new InfoEntry[]{
            new InfoEntry(MonoInjector<ViewController>.main.catOpenMouth), new InfoEntry(MonoInjector<TextModel>.main.thanksForSupport), new InfoEntry("\n" + MonoInjector<TextModel>.main.giftForSupport), new InfoEntry("\n+ " + pointsToAdd.GetString(3) + MonoInjector<TextModel>.main.currency)
        }, new InfoButton[]{
            new InfoButton(delegate(){
                MonoInjector<MainController>.main.AddPoints(pointsToAdd);
                MonoInjector<ViewController>.main.AcceptInterstitial();},
                InfoButton.AcceptButton.Accept)
        }));
    }
    public void ShowError()
    {
        MonoInjector<ViewController>.main.PushInterstitial(new InfoEntry[]{
            new InfoEntry(MonoInjector<ViewController>.main.catOpenMouth), new InfoEntry(MonoInjector<TextModel>.main.errorWhileSupport)
        });
    }


}
