/*
 * Holds the player's point balances, boost and floss state. Start loads saved data, refreshes the
 * floss view and arms the autosave countdown. Update runs that countdown down by deltaTime and
 * saves each time it expires. CalculationOfBegin handles a return after time away: it may end the
 * boost and then hands offline earnings to UnicatController.
 */
using UnityEngine;
using System;

public class MainController : MonoInjector<MainController> {
    public ScalableInt playerRBPoints = ScalableInt.Set (0);
    public ScalableInt totalCollectedPoints = ScalableInt.Set (0);
    public ScalableInt playerCurrentTabPower = ScalableInt.Set (1);
    public ScalableInt playerCurrentBoost = ScalableInt.Set (0);

    public int playerFairyFlossLvl = 0;
    public float playerBoostCurrentLifespan = 0;
    public float playerBoostDuration = 0;

    public int playerOfflineTimeStorage = 0;

    private bool isFirstSession = false;
    public void SetIsFirstSessionTrue(){
        isFirstSession = true;
        MonoInjector<MusicController>.main.setVolume (0.5f);
        MonoInjector<ViewController>.main.PushInterstitial (new InfoEntry[]{new InfoEntry(MonoInjector<ViewController>.main.rainbowIcon),
            new InfoEntry(MonoInjector<TextModel>.main.firstWelcome, "bold.italic"), new InfoEntry(MonoInjector<TextModel>.main.firstWelcomeText)});
    }
    public bool IsFirstSession(){ return isFirstSession; }

    void Awake() { RegisterInjection(this); }

    public float durationToAutosave;
    private float currentTimeToAutosave;

    /// <summary>
    /// Both the spendable balance and the lifetime total grow; Add's result is reassigned to each
    /// field.
    /// </summary>
    public void AddPoints (ScalableInt points) {
        playerRBPoints = playerRBPoints.Add (points);
        totalCollectedPoints = totalCollectedPoints.Add (points);
    }

    /// <summary>
    /// "force" quits at once without saving; any other command goes through the parameterless
    /// overload.
    /// </summary>
    public void ExitGame(string command) {
        if (command == "force") {
            Application.Quit ();
        } else {
            ExitGame ();
        }
    }

    /// <summary>
    /// Saves and quits only while the autosave countdown is above zero; otherwise the call does
    /// nothing.
    /// </summary>
    public void ExitGame() {
        if (currentTimeToAutosave > 0) {
            MonoInjector<DataController>.main.Save ();
            Application.Quit ();
        }
    }
		

    void Start() {
        MonoInjector<DataController>.main.Load ();
        MonoInjector<ViewController>.main.UpdateFairyFlossView ();
        currentTimeToAutosave = durationToAutosave;
    }

    void Update() {
        currentTimeToAutosave -= Time.deltaTime;
        if (currentTimeToAutosave <= 0) {
            MonoInjector<DataController>.main.Save ();
            currentTimeToAutosave = durationToAutosave;
        }
    }

    public void CalculationOfBegin(DateTime lastTime) {
        CalculationOfBegin (lastTime, true);
    }
    public void CalculationOfBegin(DateTime lastTime, bool showNotification) {
        // Elapsed time in whole seconds, rounded: 90.6 seconds gives 91.
        int timeToOffline = Mathf.RoundToInt ((float)(DateTime.Now - lastTime).TotalSeconds);
        // With playerBoostDuration 20, an absence of 60 seconds or more kills the boost.
        if (timeToOffline >=  MonoInjector<MainController>.main.playerBoostDuration * 3 ) {
            MonoInjector<UnicloudController>.main.KillBoost ();
        }
        MonoInjector<UnicatController> .main.GenerateOfflineEarnings(lastTime, showNotification);
    }
}
