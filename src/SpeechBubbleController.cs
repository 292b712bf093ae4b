/*
 * Runs the speech bubble that offers to give back a boost after it expires.
 * UnicloudController.KillBoost passes the ending boost to OnEndOfBoost, which saves it, shows the
 * bubble and starts a countdown. UnicloudController.TryApplyBoost calls ApplyBoost, which marks
 * the reaction as fast while the countdown is still positive. ViewInfo lets the player watch an
 * advert, and a finished advert leads to ApplyBack, which restores all or half of the saved boost.
 * Update moves the bubble's parent toward a target while a boost is pending, then back home, and
 * hides it on arrival.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class SpeechBubbleController : MonoInjector<SpeechBubbleController> {

    public GameObject exclamationMark;
    /// <summary>
    /// Where is the target to throw the pet to
    /// </summary>
    public Transform moveTarget;
    /// <summary>
    /// Where is the pet home
    /// </summary>
    public Transform moveHome;
    /// <summary>
    /// Seconds the countdown starts from. While currentTime stays above zero, a newly applied boost
    /// counts as a fast reaction.
    /// </summary>
    public float fullBackTimeLimit;
    public float currentTime;
    /// <summary>
    /// Once currentTime falls to minus this many seconds, the bubble heads home even with a boost
    /// still saved.
    /// </summary>
    public float disappearTimeLimit;
    /// <summary>
    /// The pet throws back exactly...
    /// </summary>
    public ScalableInt savedBoost = ScalableInt.Set(0u);
    /// <summary>
    /// Set by ApplyBoost. It decides between a full and a half restore, and which text ViewInfo
    /// shows.
    /// </summary>
    private bool isFastReaction;

    public Animation anim;

    void Awake() {
        RegisterInjection(this);
        // Starts hidden; OnEndOfBoost activates it.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Animation controll
    /// </summary>
    public void OnEndOfBoost(ScalableInt boost) {
        // Only a boost larger than the player's fairy floss level is worth saving. A new boost
        // replaces the saved one only if it is larger, so a smaller ending boost leaves the
        // pending offer untouched.
        if (ScalableInt.Set((uint)MonoInjector<MainController>.main.playerFairyFlossLvl) < boost) {
            if (boost > savedBoost) {
                isFastReaction = false;
                savedBoost = boost;
                gameObject.SetActive(true);
                anim.Play();
                currentTime = fullBackTimeLimit;
            }
        }
    }

    public void ApplyBoost() {
        if (currentTime > 0f) {
            isFastReaction = true;
        }
    }

    public void ApplyBack() {
        if (isFastReaction) {
            // Restores the boost only when this does not lower the current one, and then refreshes
            // the boost lifespan.
            if (savedBoost >= MonoInjector<MainController>.main.playerCurrentBoost) {
                MonoInjector<MainController>.main.playerCurrentBoost = savedBoost;
                MonoInjector<MainController>.main.playerBoostCurrentLifespan = MonoInjector<MainController>.main.playerBoostDuration;
            }
        } else {
            // A slow reaction gives back half of the saved boost.
            if (savedBoost * 0.5m >= MonoInjector<MainController>.main.playerCurrentBoost) {
                // Example: with a saved boost of 200 and a current boost of 80, the boost becomes
                // 100. With a current boost of 120, nothing changes.
                MonoInjector<MainController>.main.playerCurrentBoost = savedBoost * 0.5m;//50%
                MonoInjector<MainController>.main.playerBoostCurrentLifespan = MonoInjector<MainController>.main.playerBoostDuration;

            }
        }
        // Clearing the saved boost makes the next Update send the bubble home.
        savedBoost = ScalableInt.Set(0u);
        gameObject.SetActive(false);
    }

    void Update() {
        currentTime -= Time.deltaTime;
        // MoveTowards brings it home at a constant one unit per second, while Lerp toward the
        // target slows down as it approaches.
        if (savedBoost == ScalableInt.Set(0u) || currentTime <= -disappearTimeLimit) {
            transform.parent.position = Vector3.MoveTowards(transform.parent.position, moveHome.position, Time.deltaTime);
            if ((transform.parent.position - moveHome.position).magnitude < 0.01f) {
                gameObject.SetActive(false);
                anim.Stop();
            }
        } else {
            transform.parent.position = Vector3.Lerp(transform.parent.position, moveTarget.position, Time.deltaTime);
        }
    }

    /// <summary>
    /// Reload boost saving gets delivered into speechbubble 
    /// </summary>
    public void ViewInfo() {
        MonoInjector<ViewController>.main.PushInterstitial(new Interstitial(new InfoEntry[] { 
            new InfoEntry(MonoInjector<ViewController>.main.catOpenMouth),
            new InfoEntry(MonoInjector<TextModel>.main.boostBackForSupport[isFastReaction ? 0 : 1])
        }, new InfoButton[] {
            new InfoButton(MonoInjector<TextModel>.main.buttenToSupport, delegate {
                // The advert is offered only while a boost is saved. Either way, the current popup
                // is closed right away, and the advert's result opens its own popup.
                if (savedBoost > ScalableInt.Set(0u)) {
                    MonoInjector<AdvertController>.main.ShowAdvert(true, delegate (ShowResult result) {
                        switch (result) {
                            case ShowResult.Finished:
                                MonoInjector<ViewController>.main.PushInterstitial(new Interstitial(new InfoEntry[] {
                                    new InfoEntry(MonoInjector<ViewController>.main.catOpenMouth),
                                    new InfoEntry(MonoInjector<TextModel>.main.thanksForSupport)
                                }, new InfoButton[] {
									new InfoButton(delegate {
                                        ApplyBack();
                                        MonoInjector<ViewController>.main.AcceptInterstitial();    
                                    }, InfoButton.AcceptButton.Accept)
                                }));
                                break;
                            case ShowResult.Skipped:
                                MonoInjector<ViewController>.main.PushInterstitial(
                                    new InfoEntry(MonoInjector<ViewController>.main.catOpenMouth),
                                    new InfoEntry(MonoInjector<TextModel>.main.pleaseFinishSupport)
                                );
                                break;
                            case ShowResult.Failed:
                                MonoInjector<AdvertController>.main.ShowError();
                                break;
                                
                        }
                        // Reset after every result, including Failed.
                        MonoInjector<InputController>.main.offFocusBecauseAdvert = false;
                    });   
                }
                MonoInjector<ViewController>.main.AcceptInterstitial();    
            }),
            new InfoButton(delegate {
                // Pushes the countdown to the disappear limit so the next Update sends the bubble
                // home. The saved boost stays until ApplyBack runs or a larger ending boost
                // replaces it.
                currentTime = -disappearTimeLimit;
                MonoInjector<ViewController>.main.AcceptInterstitial();    
            }, InfoButton.AcceptButton.Cancel)
        }));
    }
}
