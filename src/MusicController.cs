/*
 * Plays background music, starting with the intro clip one second after Start, and keeps the
 * volume and slider in step.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MusicController : MonoInjector<MusicController> {
    public AudioClip introTheme;
    public AudioSource musicSource;
    public Slider musicSlider;
    /// <summary>
    /// Starts true so startWithIntro does nothing until the delayed coroutine clears it.
    /// </summary>
    private bool isPlaying = true;

    void Awake(){ RegisterInjection(this); }

    public void startWithIntro(){
        if (!isPlaying) {
            musicSource.PlayOneShot(introTheme);
            // The intro plays once, then the source's own clip starts after the intro's length.
            musicSource.PlayDelayed (introTheme.length);
            isPlaying = true;
        };
    }

    private IEnumerator startSoundDelayed() {
        yield return new WaitForSeconds (1);
        isPlaying = false;
        startWithIntro ();
    }

    void Start() {
        StartCoroutine (startSoundDelayed ());
    }

    public float getVolume(){ return musicSource.volume;}
    /// <summary>
    /// A negative value reads the volume from the slider instead.
    /// </summary>
    public void setVolume(float value){//by slider or from save; -1-from slider
        if (value < 0) {
            setVolume (musicSlider.value);
            return;
        }
        musicSource.volume = value;
        musicSlider.value = value;
        // Volume 0 stops playback and clears isPlaying, so any later non-zero volume restarts with
        // the intro.
        if (value == 0) {
            musicSource.Stop ();
            isPlaying = false;
        }else{
            startWithIntro ();
        }
    }
}
