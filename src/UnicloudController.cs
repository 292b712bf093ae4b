/*
 * Manages the fairy floss cloud: a stock of floss that regrows over time up to a maximum, and the
 * timed boost that a dragged floss gives. TryPullFairyFloss ties a drag to one finger,
 * UpdateTouchFairyFlossIndex follows that finger each frame, and TryApplyBoost spends one floss to
 * raise MainController's boost and refresh its lifespan. Update drains the lifespan, picks the
 * per-floss boost step as it runs down and calls KillBoost at zero, which hands the ending boost
 * to SpeechBubbleController. GenerateOfflineGrow advances regrowth for the time the app was
 * closed.
 */
using UnityEngine;

/// <summary>
/// Representing the Cloud above Unicat handling fairyfloss inventory
/// </summary>
public class UnicloudController : MonoInjector<UnicloudController> {

	public int currentFairyFlossCount;
	public int maxFairyFloss;
	public float currentFairyFlossRespawnTime;//the timer
	public float fairyFlossRespawnDuration;

	/// <summary>
	/// -1 means no drag; otherwise this holds the fingerId that is dragging a floss.
	/// </summary>
	public int touchFairyFlossID = -1;
	/// <summary>
	/// Position of that finger in Input.touches, refreshed each frame.
	/// </summary>
	public int touchFariyFlossINDEX = -1;
	/// <summary>
	/// Parallel to boostAddLevels. When the remaining lifespan is at or below this fraction of
	/// playerBoostDuration, the matching level becomes currentBoostAdd.
	/// </summary>
	public float[] remainingTimesPercent;
	public int currentBoostAdd;
	public int[] boostAddLevels;
    public GameObject[] fairyFlossImageContainers;
    public SpriteRenderer draggedFairyFlossMaterial;

    void Awake() {
        RegisterInjection(this);
    }

    /// <summary>
    /// Called from Unity - event start press on Cloud ImageView 
    /// </summary>
    /// <param name="fingerId">Finger ID.</param>
    public void TryPullFairyFloss(int fingerId) {
        // Only one drag at a time. The chosen sprite index is the current count, or 0 once the
        // count reaches the number of image containers.
        if (currentFairyFlossCount > 0 && touchFairyFlossID == -1) {
            touchFairyFlossID = fingerId;
            
            if (MonoInjector<UnicloudController>.main.currentFairyFlossCount >= MonoInjector<UnicloudController>.main.fairyFlossImageContainers.Length) {
                MonoInjector<TempGraphicsController>.main.choosenFairyFloss = 0;
            } else {
                MonoInjector<TempGraphicsController>.main.choosenFairyFloss = MonoInjector<UnicloudController>.main.currentFairyFlossCount;
            }
        }
    }

    public void TryApplyBoost(int fingerId) {
        if (fingerId == touchFairyFlossID) {
            // Example: floss level 3 with currentBoostAdd 2 adds 6 to the boost.
            MonoInjector<MainController>.main.playerCurrentBoost += MonoInjector<MainController>.main.playerFairyFlossLvl * currentBoostAdd;
            MonoInjector<MainController>.main.playerBoostCurrentLifespan = MonoInjector<MainController>.main.playerBoostDuration;
            currentFairyFlossCount -= 1;
            ResetTouchFairyFloss();
            // Lets a pending speech bubble count this as a fast reaction.
            MonoInjector<SpeechBubbleController>.main.ApplyBoost();
        }
    }

    /// <summary>
    /// Called from Unity - event end press on Cloud ImageView
    /// </summary>
    public void ResetTouchFairyFloss() {
        touchFairyFlossID = -1;
		touchFariyFlossINDEX = -1;
        MonoInjector<ViewController>.main.UpdateFairyFlossView();
    }

    public void UpdateTouchFairyFlossIndex() {
        if (touchFairyFlossID != -1) {//maybe inconnected while moving
            bool touchFound = false;
            // Searches no further than maxAllowedTouches; a finger that is lifted or beyond that
            // limit ends the drag.
            for (int i = 0; i < Mathf.Clamp(Input.touches.Length, 0, MonoInjector<InputController>.main.maxAllowedTouches); i++) {
                if (Input.touches[i].fingerId == touchFairyFlossID) {
                    touchFariyFlossINDEX = i;
                    touchFound = true;
                    break;
                }
            }
            if (!touchFound) {
                ResetTouchFairyFloss();
            }
        }
    }

    /// <summary>
    /// Not in update since time may be skipped because app was closed before
    /// </summary>
    /// <param name="seconds">count of seconds to generate for</param>
    public void GenerateOfflineGrow(int seconds) {
        // Fills the stock when it is already full or when the seconds cover every missing floss.
        if (currentFairyFlossCount == maxFairyFloss || seconds >= (maxFairyFloss - currentFairyFlossCount) * fairyFlossRespawnDuration) {
            currentFairyFlossCount = maxFairyFloss;
            currentFairyFlossRespawnTime = fairyFlossRespawnDuration;
        } else {
            //doubled round rest
            float fullRest = seconds + fairyFlossRespawnDuration - currentFairyFlossRespawnTime;
            // Example: with a duration of 60, a timer at 20 and 100 seconds away, fullRest is 140.
            // That yields 2 floss and leaves the timer at 40.
            int completeRests = Mathf.FloorToInt(fullRest / fairyFlossRespawnDuration);
            currentFairyFlossCount = Mathf.Clamp(currentFairyFlossCount + completeRests, 0, maxFairyFloss);
            currentFairyFlossRespawnTime = fairyFlossRespawnDuration - (fullRest - completeRests * fairyFlossRespawnDuration);
        }
    }

    public void KillBoost() {
        // Reports the boost before clearing it, so the speech bubble can save it.
        MonoInjector<SpeechBubbleController>.main.OnEndOfBoost(MonoInjector<MainController>.main.playerCurrentBoost);
        MonoInjector<MainController>.main.playerCurrentBoost = ScalableInt.Set(0u);//boosts are quick
        MonoInjector<MainController>.main.playerBoostCurrentLifespan = 0f; 
        // Resets the per-floss step for the next boost.
        currentBoostAdd = 1;
    }

	// Use this for initialization
	void Start () {
        ResetTouchFairyFloss();
        // The regrowth timer starts at a full period.
        currentFairyFlossRespawnTime = fairyFlossRespawnDuration;
	}
	
	// Update is called once per frame
	void Update () {
        // While the lifespan stays at zero, KillBoost runs every frame.
        MonoInjector<MainController>.main.playerBoostCurrentLifespan = Mathf.MoveTowards(MonoInjector<MainController>.main.playerBoostCurrentLifespan, 0f, Time.deltaTime);
        if (MonoInjector<MainController>.main.playerBoostCurrentLifespan == 0f) {
            KillBoost();
        } else {
            // Later entries overwrite earlier matches, so the last threshold still met wins. For
            // example, thresholds of 0.5 and 0.25 with 20 percent left pick the second level.
            for (int i = 0; i < remainingTimesPercent.Length; i++) {
                if (MonoInjector<MainController>.main.playerBoostCurrentLifespan <= remainingTimesPercent[i] * MonoInjector<MainController>.main.playerBoostDuration) {
                    currentBoostAdd = boostAddLevels[i];
                }
            }
        }

        // Regrowth runs only below the maximum, adding one floss every fairyFlossRespawnDuration
        // seconds.
        if (currentFairyFlossCount < maxFairyFloss) {
            currentFairyFlossRespawnTime -= Time.deltaTime;
            if (currentFairyFlossRespawnTime <= 0f) {
                currentFairyFlossCount += 1;
                currentFairyFlossRespawnTime = fairyFlossRespawnDuration;
                MonoInjector<ViewController>.main.UpdateFairyFlossView();
            }
        }
		MonoInjector<ViewController>.main.fairyFlossInfoImageContainer.SetActive(currentFairyFlossCount < maxFairyFloss);
        UpdateTouchFairyFlossIndex();
    }
}
