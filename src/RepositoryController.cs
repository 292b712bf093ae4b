/*
 * Declares SaveGame, a serializable snapshot of what the game stores: a version string, timestamp,
 * music volume, point totals, floss count and respawn time, the boost and its lifespan, and
 * per-autoclicker arrays of level, cost, price increase and price multiplier.
 */
using System;
using UnityEngine;

public class RepositoryController : MonoInjector<RepositoryController> {
    //main
    [Serializable] public class SaveGame {
        public string version;//can detect saveFile compability
        public DateTime dateTime;

        public float musicVolume;
        //MainController
        public ScalableInt playerRBPoints;
        public ScalableInt totalPoints;
        public int fairyFlossCount;
        public float fairyFlossRespawnTime;
        public ScalableInt currentBoost;
        public float currentBoostLifespan;
        public int[] playersAutoClickerLevel;
        public ScalableInt[] playersAutoClickerCosts;
        public ScalableInt[] playersAutoClickerPriceIncrease;
        public decimal[] playersAutoClickerPriceIncreaseMultiply;
    }
}
