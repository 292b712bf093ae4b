/*
 * Runs ScalableInt self-checks on Start, only inside the editor, logging an error for each result
 * that does not match. It also provides two static formatters that split a second count into
 * minutes and seconds or into hours and minutes. Each check builds a value, applies an operation
 * and compares GetString against an expected string. Several steps reuse the previous result, so
 * the checks depend on running in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class MathController : MonoInjector<MathController> {
    
    void Awake() { RegisterInjection(this); }

    void Start() {
        if (Application.isEditor) {
            Debug.Log ("starting MathController tests...");
            // IncreaseDidgit(2) is expected to grow this two-entry value to four entries, and
            // TestToTruncate is expected to bring it back to two.
            ScalableInt sVal = new ScalableInt (new List<uint> (){ 30, 4000 });
            sVal.IncreaseDidgit (2);
            if (sVal.getValue ().Count != 4) {
                Debug.LogError ("ScalableInt increase is broken");
            }
            sVal.TestToTruncate ();
            if (sVal.getValue ().Count != 2) {
                Debug.LogError ("ScalableInt truncate is broken");
            }
            // Expected strings are groups of three digits joined by TextModel.didgitOperator, with
            // only the leading group unpadded.
            if (sVal.GetString () != "40" + MonoInjector<TextModel>.main.didgitOperator + "000" + MonoInjector<TextModel>.main.didgitOperator + "030") {
                Debug.LogError ("ScalableInt Get is wrong: " + sVal.GetString ());
            }

            ScalableInt rVal = sVal.Add (new ScalableInt (new List<uint> (){ 999999 }));
            if (rVal.GetString () != "41" + MonoInjector<TextModel>.main.didgitOperator + "000" + MonoInjector<TextModel>.main.didgitOperator + "029") {
                Debug.LogError ("Scalable Add1 is wrong: " + rVal.GetString ());
            }
            rVal = sVal.Add (new ScalableInt (new List<uint> (){ 0, 1000001 }));
            if (rVal.GetString () != "10" + MonoInjector<TextModel>.main.didgitOperator + "040" + MonoInjector<TextModel>.main.didgitOperator + "010" + MonoInjector<TextModel>.main.didgitOperator + "030") {
                Debug.LogError ("Scalable Add2 is wrong: " + rVal.GetString ());
            }
            rVal = sVal.Add (new ScalableInt (new List<uint> (){ 9970, 999 }));
            if (rVal.GetString () != "50" + MonoInjector<TextModel>.main.didgitOperator + "000" + MonoInjector<TextModel>.main.didgitOperator + "000") {
                Debug.LogError ("Scalable Add3 is wrong: " + rVal.GetString ());
            }

            // Multiply takes a decimal factor; the chain below goes 50,000,000 × 1.5 to
            // 75,000,000, then × 0.5 twice to 12,500,000.
            rVal = rVal.Multiply (1.5m);
            if (rVal.GetString () != "75" + MonoInjector<TextModel>.main.didgitOperator + "000" + MonoInjector<TextModel>.main.didgitOperator + "000") {
                Debug.LogError ("Scalable Multiply is wrong: " + rVal.GetString ());
            }
            // 75,000,000 × 1.33333333 is 99,999,999.75, and the expected display is the whole
            // 100,000,000.
            rVal = rVal.Multiply (1.33333333m);
            if (rVal.GetString () != "100" + MonoInjector<TextModel>.main.didgitOperator + "000" + MonoInjector<TextModel>.main.didgitOperator + "000") {
                Debug.LogError ("Scalable Multiply2 is wrong: " + rVal.GetString ());
            }
            rVal = rVal.Multiply (0.5m);
            if (rVal.GetString () != "50" + MonoInjector<TextModel>.main.didgitOperator + "000" + MonoInjector<TextModel>.main.didgitOperator + "000") {
                Debug.LogError ("Scalable Multiply3 is wrong: " + rVal.GetString ());
            }
            rVal = rVal.Multiply (0.5m);
            rVal = rVal.Multiply (0.5m);
            if (rVal.GetString () != "12" + MonoInjector<TextModel>.main.didgitOperator + "500" + MonoInjector<TextModel>.main.didgitOperator + "000") {
                Debug.LogError ("Scalable Multiply4 is wrong: " + rVal.GetString ());
            }

            sVal = ScalableInt.Set (new List<uint> (){ 0, 1 });
            // The *= operator with a decimal is checked separately from Multiply.
            sVal *= 1.1m;
            if (sVal.GetString () != "11" + MonoInjector<TextModel>.main.didgitOperator + "000") {
                Debug.LogError ("Scalable Multiply5 is wrong: " + sVal.GetString ());
            }
            sVal *= 10000m;
            if (sVal.GetString () != "110" + MonoInjector<TextModel>.main.didgitOperator + "000" + MonoInjector<TextModel>.main.didgitOperator + "000") {
                Debug.LogError ("Scalable Multiply6 is wrong: " + sVal.GetString ());
            }

            sVal = ScalableInt.Set (12345);
            // 12345 × 0.765 is 9443.925, and the expected display is "9" then "443", with the
            // fraction gone.
            sVal *= 0.765m;
            if (sVal.GetString () != "9" + MonoInjector<TextModel>.main.didgitOperator + "443") {
                Debug.LogError ("Scalable Multiply7 is wrong: " + sVal.GetString ());
            }

            sVal = ScalableInt.Set (new List<uint> (){ 6789, 2345, 7891, 3456, 12 });
            sVal *= 1.1m;
            if (sVal.GetString () != "135" + MonoInjector<TextModel>.main.didgitOperator + "802" + MonoInjector<TextModel>.main.didgitOperator + "468" + MonoInjector<TextModel>.main.didgitOperator + "035" + MonoInjector<TextModel>.main.didgitOperator + "802" + MonoInjector<TextModel>.main.didgitOperator + "467") {
                Debug.LogError ("Scalable Multiply8 is wrong: " + sVal.GetString ());
            }

            ScalableInt tVal = ScalableInt.Set (new List<uint> (){ 0, 0, 1 });
            if (tVal.GetString () != "100" + MonoInjector<TextModel>.main.didgitOperator + "000" + MonoInjector<TextModel>.main.didgitOperator + "000") {
                Debug.LogError ("Scalable Set is wrong: " + tVal.GetString ());
            }
            // Subtracting 1 from 100,000,000 must borrow through both lower groups to give
            // 99,999,999.
            tVal -= 1u;
            if (tVal.GetString () != "99" + MonoInjector<TextModel>.main.didgitOperator + "999" + MonoInjector<TextModel>.main.didgitOperator + "999") {
                Debug.LogError ("Scalable Substract is wrong: " + tVal.GetString ());
            }
            tVal -= ScalableInt.Set (999000);
            if (tVal.GetString () != "99" + MonoInjector<TextModel>.main.didgitOperator + "000" + MonoInjector<TextModel>.main.didgitOperator + "999") {
                Debug.LogError ("Scalable Substract2 is wrong: " + tVal.GetString ());
            }
            // Subtracting a value larger than the current one is expected to show "0".
            tVal -= tVal + 1u;
            if (tVal.GetString () != "0") {
                Debug.LogError ("Scalable Substract3 is wrong: " + tVal.GetString ());
            }
            Debug.Log ("finished MathController tests.");
        }
    }

    /// <summary>
    /// The result keeps a "{0}" placeholder for the caller to format with a separator, and seconds
    /// are not zero-padded: 125 gives "2{0}5".
    /// </summary>
    public static string SecToMinSec(int sec) {
        int fullMin = Mathf.FloorToInt (sec / 60f);
        sec -= fullMin * 60;
        return fullMin.ToString () + "{0}" + sec.ToString ();
    }

    /// <summary>
    /// Leftover seconds are dropped: 3725 gives hour 1, minutes 62 − 60 = 2, so "1{0}2".
    /// </summary>
    public static string SecToHourMin(int sec) {
        int fullHour = Mathf.FloorToInt (sec / 3600f);
        int fullMin = Mathf.FloorToInt (sec / 60f);
        fullMin -= fullHour * 60;
        return fullHour.ToString () + "{0}" + fullMin.ToString ();
    }
}
