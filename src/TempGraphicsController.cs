/*
 * Pools floating "+points" text particles and drives a dragged floss image. Start fills the free
 * list with rainbowParticleCount inactive instances. FireRainbowParticle moves the front free
 * particle to the front of the used list and shows the points at the given position. Update drifts
 * each used particle toward a spot near the top of the screen and returns expired ones to the free
 * list. It also moves the chosen floss image to the touch whose index UnicloudController holds.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Sprites;

public class TempGraphicsController : MonoInjector<TempGraphicsController> {
   
    private Vector3 scorePosition;
    public GameObject rainbowParticlePrefab;
    public int rainbowParticleCount;
    public float rainbowParticleLifespan;
    public List<TextParticle> freeRainbowParticles = new List<TextParticle> ();
    public List<TextParticle> usedRainbowParticles = new List<TextParticle> ();

    public int choosenFairyFloss = 1;

    void Awake(){ RegisterInjection(this); }

    public void FireRainbowParticle(ScalableInt points, Vector2 position) {
        // When the pool is exhausted, the last used entry is recycled; new ones go in at the
        // front, so that is the oldest. With a count of 10, index 9 is freed.
        if (freeRainbowParticles.Count == 0 && usedRainbowParticles.Count == rainbowParticleCount) {
            FreeRainbowParticle (rainbowParticleCount - 1);
        }
        // If no prefab was assigned, the free list stays empty and firing does nothing.
        if (freeRainbowParticles.Count > 0) {
            usedRainbowParticles.Insert (0, freeRainbowParticles [0]);
            freeRainbowParticles.RemoveAt (0);
            usedRainbowParticles [0].gameObject.SetActive (true);
            usedRainbowParticles [0].text.text = ("+ " + points.GetString());
            usedRainbowParticles [0].transform.position = new Vector3 (position.x, position.y, -1);
            usedRainbowParticles [0].timeStemp = Time.time;
        } 
    }

    public void FreeRainbowParticle(int index) {
        freeRainbowParticles.Insert (0, usedRainbowParticles [index]);
        usedRainbowParticles.RemoveAt (index);
        freeRainbowParticles [0].gameObject.SetActive (false);
        // Freed particles are parked at z −20 as well as deactivated.
        freeRainbowParticles [0].transform.position = Vector3.forward * -20;
    }


    void Start() {
        // The drift target is the horizontal centre at 87% of the screen height.
        scorePosition = Camera.main.ScreenToWorldPoint (new Vector3 (Screen.width * 0.5f, Screen.height * 0.87f, 0));
        if (rainbowParticlePrefab != null) {
            for (int a = 0; a < rainbowParticleCount; a ++) {
                GameObject newParticle = Instantiate (rainbowParticlePrefab, new Vector3 (0,0,-20), Quaternion.Euler(Vector3.zero));
                newParticle.SetActive (false);
                freeRainbowParticles.Add (newParticle.GetComponent<TextParticle> ());
            }
        } else {
            Debug.Log ("No 3D rainbow particle prefab is assigned!");
        }
    }

    void Update () {
        if (usedRainbowParticles.Count > 0) {
            for (int a = 0; a < usedRainbowParticles.Count; a++) {
                if (usedRainbowParticles [a].timeStemp + rainbowParticleLifespan <= Time.time) {
                    FreeRainbowParticle (a);
                    // The break frees at most one particle per frame, because RemoveAt shifts
                    // later indices. Particles after it skip their movement for that frame.
                    break;
                } else {
                    Vector3 nextPos = usedRainbowParticles [a].transform.position;
                    // A factor of deltaTime × 2 closes a share of the remaining distance each
                    // frame, so particles ease in toward the target.
                    nextPos = Vector3.Lerp (nextPos, scorePosition, Time.deltaTime * 2);
                    usedRainbowParticles [a].transform.position = nextPos;
                }
            }
        }
        // An index of −1 means no drag. The index is read into Input.touches, so it is checked
        // against the touch count first.
        if (MonoInjector<UnicloudController>.main.touchFariyFlossINDEX != -1 &&
            MonoInjector<UnicloudController>.main.touchFariyFlossINDEX < Input.touches.Length) {
            Vector3 worldPos = Camera.main.ScreenToWorldPoint (Input.touches [MonoInjector<UnicloudController>.main.touchFariyFlossINDEX].position);
            MonoInjector<UnicloudController>.main.fairyFlossImageContainers [choosenFairyFloss].transform.position = new Vector3 (worldPos.x, worldPos.y, -5);
            MonoInjector<UnicloudController>.main.fairyFlossImageContainers [choosenFairyFloss].gameObject.SetActive (true);
            // For any choice above 0, the second child of the image's parent is hidden as well.
            if (choosenFairyFloss > 0) {
                MonoInjector<UnicloudController>.main.fairyFlossImageContainers [choosenFairyFloss].transform.parent.GetChild (1).gameObject.SetActive (false);//plane
            }
        }
    }
}
