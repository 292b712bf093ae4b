/*
 * Routes player input. Each frame, unless the info interstitial is showing, up to
 * maxAllowedTouches touches go to TryTouch while no menu is open. TryTouch raycasts from each
 * touch's world point and picks an action by collider name: points, speech bubble, menu change,
 * cloud pull or boost. Losing focus freezes time, saves and records a timestamp. Regaining focus
 * passes that timestamp to MainController to work out what happened while away.
 */
using UnityEngine;
using System;

public class InputController : MonoInjector<InputController> {
    public int maxAllowedTouches;
    public bool offFocusBecauseAdvert = false;
    /// <summary>
    /// DateTime.MaxValue means no pending off-focus time, so a focus gain with no earlier focus
    /// loss triggers no offline calculation.
    /// </summary>
    private DateTime tempOffFocusTimeStamp = DateTime.MaxValue;

    void Awake(){RegisterInjection(this);}
    public void Vibrate(){ Handheld.Vibrate(); }
    void OnApplicationFocus(bool focus) {
        if(focus == true) {
            Time.timeScale = 1;
            if(tempOffFocusTimeStamp != DateTime.MaxValue) {
                // The notification is shown unless the focus loss was flagged as caused by an
                // advert.
                MonoInjector<MainController>.main.CalculationOfBegin(tempOffFocusTimeStamp, !offFocusBecauseAdvert);
            }
            tempOffFocusTimeStamp = DateTime.MaxValue;
        } else {
            // A timeScale of 0 freezes every Time.deltaTime-driven timer while unfocused, and the
            // save runs before the app can be suspended.
            Time.timeScale = 0;
            MonoInjector<DataController>.main.Save();
            tempOffFocusTimeStamp = DateTime.Now;
        }
    }

    void Update () {
        if (!MonoInjector<ViewController>.main.infoInterstitial.gameObject.activeSelf) {
            if (MonoInjector<ViewController>.main.currentMenuTemplate == null) {
                // The clamp caps handled touches: with 5 touches and maxAllowedTouches 2, only
                // touches 0 and 1 are processed.
                for (int a = 0; a < Mathf.Clamp(Input.touches.Length, 0, maxAllowedTouches); a ++) {
                    TryTouch (Input.touches [a]);
                }
            }
            // The Menu key only acts with no menu open and Escape only with one open, and both go
            // through TriggerMenu.
            if ((Input.GetKeyDown (KeyCode.Menu) && MonoInjector<ViewController>.main.currentMenuTemplate == null) ||
           (Input.GetKeyDown (KeyCode.Escape) && MonoInjector<ViewController>.main.currentMenuTemplate != null)) {
                MonoInjector<ViewController>.main.TriggerMenu ();
            }
        }
    }


    private void TryTouch(Touch touch) {
        Vector3 worldPos = Camera.main.ScreenToWorldPoint (touch.position);
        RaycastHit hit;
        // Taps are ignored while info entries are pending. The ray runs along +Z from the touch
        // point and must hit a collider tagged "Touchable".
        if (MonoInjector<ViewController>.main.pendingInfos.Count == 0 && Physics.Raycast(worldPos, Vector3.forward, out hit) && hit.collider.tag == "Touchable") {
            if (touch.phase == TouchPhase.Began) {
                switch (hit.collider.name) {
                    case "UnicornHead": case "Unicorn":
                        // Points per tap are tab power plus the current boost; power 1 with boost
                        // 0 gives 1.
                        ScalableInt calcPoints = MonoInjector<MainController>.main.playerCurrentTabPower + MonoInjector<MainController>.main.playerCurrentBoost;
                        MonoInjector<MainController>.main.AddPoints (calcPoints);
                        MonoInjector<TempGraphicsController> .main.FireRainbowParticle(calcPoints, worldPos); //только дотронулись
                        break;
                    case "Speechbubble"://only if is active&&Speechbubble
                        MonoInjector<SpeechBubbleController> .main.ViewInfo();
                        break;
                    case "Unicat"://only if is active&&Unicat
                        MonoInjector<ViewController> .main.ChangeMenu(MonoInjector<ViewController>.main.mainMenu.subTemplates[1]);
                        break;
                    case "Unicloud"://only if activatable
                        MonoInjector<UnicloudController>.main.TryPullFairyFloss(touch.fingerId);
                        break;
                }
            } else if (touch.phase == TouchPhase.Stationary) {
                switch (hit.collider.name) {
                    case "UnicornHead": case "Unicorn":
                        MonoInjector<UnicloudController>.main.TryApplyBoost(touch.fingerId);
                        break;
                }
            }
        }
    }

}
