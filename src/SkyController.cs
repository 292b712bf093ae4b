/*
 * Fades a sky image and a sunrise image by the local time of day. Each curve maps the fraction of
 * the day to an alpha value. Start sets that alpha at once, and Update eases towards it each
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkyController : MonoBehaviour {

    public Image sky;
    public AnimationCurve skyCurve;

    public Image sunrise;
    public AnimationCurve sunriseCurve;

    // Use this for initialization
    void Start() {

        //分単位までは見るので1440分換算
        float curve = (System.DateTime.Now.Hour / 24f + System.DateTime.Now.Minute/1440f);

        sky.color = new Color(1, 1, 1, skyCurve.Evaluate(curve));
        sunrise.color = new Color(1, 1, 1, sunriseCurve.Evaluate(curve));

    }

    // Update is called once per frame
    void Update() {

        // 18:30 gives 18/24 + 30/1440 ≈ 0.771.
        float curve = (System.DateTime.Now.Hour / 24f + System.DateTime.Now.Minute / 1440f);
        // Alpha moves at most 1/60 per second, so a full fade from 0 to 1 takes a minute.
        float movement = Time.deltaTime / 60;

        sky.color = new Color(1, 1, 1, Mathf.MoveTowards(sky.color.a, skyCurve.Evaluate(curve), movement));
        sunrise.color = new Color(1, 1, 1, Mathf.MoveTowards(sunrise.color.a, sunriseCurve.Evaluate(curve), movement));

    }

}
