/*
 * Holds the autoclickers and achievements and turns autoclicker levels into points. Update pays
 * out one second of earnings each second and rechecks which upgrade buttons are allowed.
 * GenerateOfflineEarnings pays for time spent away, capped by the player's offline storage.
 * UpgradeAutoClicker spends points through AutoClicker.Upgrade, then re-evaluates buttons and
 * achievements. ListEntryFactory installs the refreshStats, refreshButtonValidity and
 * Achievement.earn delegates, so upgrades and unlocks update the menus; an achievement's index is
 * the autoclicker index plus the group times the setup count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages Coin rain and all the autoclickers
/// </summary>
public class UnicatController : MonoInjector<UnicatController> {
    public Achievement[] achievements;
    /// <summary>
    /// Columns are index, boostFactor, starting price, first price increase, increase multiplier,
    /// and an ability that Upgrade calls with 1. Index 2 adds one to the fairy floss maximum per
    /// call, index 4 adds 5 fairy floss levels, and index 5 adds 15 * 60 = 900 seconds of offline
    /// storage.
    /// </summary>
    public readonly AutoClicker[] autoClickers = new AutoClicker[] { 
        new AutoClicker(0, 1, ScalableInt.Set(500u), ScalableInt.Set(50u), 1.3m, delegate (int lvl) { }),
        new AutoClicker(1, 5, ScalableInt.Set(1000u), ScalableInt.Set(100u), 1.3m, delegate (int lvl) { }),
        new AutoClicker(2, 10, ScalableInt.Set(1500u), ScalableInt.Set(150u), 1.3m, delegate (int lvl) {
            MonoInjector<UnicloudController>.main.maxFairyFloss += lvl;
        }),
        new AutoClicker(3, 50, ScalableInt.Set(2000u), ScalableInt.Set(200u), 1.3m, delegate (int lvl) {
        }),
        new AutoClicker(4, 100, ScalableInt.Set(3000u), ScalableInt.Set(300u), 1.3m, delegate (int lvl) {
            MonoInjector<MainController>.main.playerFairyFlossLvl += lvl * 5;
        }),
        new AutoClicker(5, 500, ScalableInt.Set(5000u), ScalableInt.Set(500u), 1.3m, delegate (int lvl) {
            MonoInjector<MainController>.main.playerOfflineTimeStorage += 15 * 60 * lvl;
        })
    };
    /// <summary>
    /// One achievement group per entry; each factor scales an autoclicker's lvlOfFirst threshold.
    /// </summary>
    public readonly float[] multiplyersForGroups = new float[] { 1, 5, 10 };
    /// <summary>
    /// lvlOfFirst is the level an autoclicker needs for its group 0 achievement.
    /// </summary>
    public readonly AchievementSetUp[] achievementsSetUp = new AchievementSetUp[] { 
        new AchievementSetUp(0, 60), 
        new AchievementSetUp(1, 50),
        new AchievementSetUp(2, 40),
        new AchievementSetUp(3, 30),
        new AchievementSetUp(4, 20),
        new AchievementSetUp(5, 10)
    };

    /// <summary>
    /// Example: an autoclicker at level 3 can be bought again only once its predecessor reaches (3
    /// + 1) * 2 = 8.
    /// </summary>
    public static int requiredLvlUpMultiplyer = 2;

	public class AutoClicker {
        public readonly int index;

		private int currentLevel;
        public readonly int boostFactor;

        private ScalableInt currentPrice;
        private ScalableInt priceIncrease;
        private decimal priceIncreaseMultiply;

        public Action<int> specialAbility;

        public Action refreshStats;
        public Action refreshButtonValidity;

		public AutoClicker (int index, int boostFactor, ScalableInt currentPrice, ScalableInt priceIncrease, decimal priceIncreaseMultiply, Action<int> specialAbility) {
            this.index = index;
			this.boostFactor = boostFactor;
			this.currentPrice = currentPrice;
			this.priceIncrease = priceIncrease;
			this.priceIncreaseMultiply = priceIncreaseMultiply;
            this.specialAbility = specialAbility;
		}

		public bool isAllowedToBuy() {
            return isAllowedToBuyOfLvl() && isAllowedToBuyOfPrice();
        }
        public bool isAllowedToBuyOfPrice() {
            return getPrice() <= MonoInjector<MainController>.main.playerRBPoints;
        }
        public bool isAllowedToBuyOfLvl() {
            // Index 0 is always allowed; any other index requires the previous autoclicker to have
            // reached getRequiredLvl.
            return index == 0 || !(MonoInjector<UnicatController>.main.autoClickers[index - 1].getCurrentLevel() < getRequiredLvl());
        }
        public int getRequiredLvl() {
            return (currentLevel + 1) * requiredLvlUpMultiplyer;
        }
        public int getBuyCountForAchievements(int forGroup) {
            // Group 0 needs the plain lvlOfFirst. A later group adds the last setup's lvlOfFirst
            // times the previous group's factor times 2 to the power of the clickers after this
            // one. Example: index 0 in group 1 needs 5 * 60 + 10 * 1 * 32 = 620, and index 5 in
            // group 2 needs 10 * 10 + 10 * 5 * 1 = 150.
            float factor = MonoInjector<UnicatController>.main.multiplyersForGroups[forGroup] * MonoInjector<UnicatController>.main.achievementsSetUp[index].lvlOfFirst;
            if (forGroup > 0) {
                return Mathf.RoundToInt(factor + MonoInjector<UnicatController>.main.achievementsSetUp[MonoInjector<UnicatController>.main.autoClickers.Length - 1].lvlOfFirst * MonoInjector<UnicatController>.main.multiplyersForGroups[forGroup - 1] * Mathf.Pow(requiredLvlUpMultiplyer, MonoInjector<UnicatController>.main.autoClickers.Length - (index + 1)));
            } else {
                return Mathf.RoundToInt(factor);
            }
        }
        public void unlockAchievements(bool showNotification) {
            for (int groupIndex = 0; groupIndex < MonoInjector<UnicatController>.main.multiplyersForGroups.Length; groupIndex++) {
                // Example: autoclicker 2 in group 1 maps to achievement 2 + 1 * 6 = 8. The earned
                // check means this loop calls earn only once per achievement.
                int currentIndex = index + groupIndex * MonoInjector<UnicatController>.main.achievementsSetUp.Length;
                if (!MonoInjector<UnicatController>.main.achievements[currentIndex].earned && currentLevel >= getBuyCountForAchievements(groupIndex)) {
                    MonoInjector<UnicatController>.main.achievements[currentIndex].earn(showNotification);
                }
            }
        }
        public void Upgrade() {
			// Example for autoclicker 0: the price goes from 500 to 550, and the next increase
			// becomes 50 times 1.3.
			currentLevel += 1;
			currentPrice += priceIncrease;
            priceIncrease *= priceIncreaseMultiply;
			// The multiplier moves one twentieth of the way toward 1 on each upgrade, so 1.3
			// becomes 1.285 and price growth flattens over time.
			priceIncreaseMultiply = (priceIncreaseMultiply * 19m + 1m) / 20m;
            specialAbility(1);
			MonoInjector<MainController>.main.playerCurrentTabPower += boostFactor;

            // Requires the refreshStats delegate that ListEntryFactory installs.
            refreshStats();
		}
			
        public int getCurrentLevel() {
            return currentLevel;
        }
        public ScalableInt getPrice() {
            return ScalableInt.Set(currentPrice.getValue());
        }
        public ScalableInt getPriceIncrease() {
            return ScalableInt.Set(priceIncrease.getValue());
        }
        public decimal getPriceIncreaseMultiply() {
            return priceIncreaseMultiply;
        }

		public void SetData (int level, ScalableInt price, ScalableInt priceIncrease, decimal priceIncreaseMultiply) {
			currentLevel = level; 
			// Adds the loaded level's tap power to whatever is already there. Unlike Upgrade, it
			// calls neither specialAbility nor refreshStats.
			MonoInjector<MainController>.main.playerCurrentTabPower += currentLevel * boostFactor;
			currentPrice = price;
			this.priceIncrease = priceIncrease;
			this.priceIncreaseMultiply = priceIncreaseMultiply;
		}
	}

    public class AchievementSetUp {
        public readonly int index;
        public readonly int lvlOfFirst;

        public AchievementSetUp(int index, int lvlOfFirst) {
            this.index = index;
            this.lvlOfFirst = lvlOfFirst;
        }
    }

    public class Achievement {
        public bool earned;
        public Action<bool> earn;

        public Achievement() {}
    }

    void Awake() {
        RegisterInjection(this);
    }

    /// <summary>
    /// Generates the earnings of all auto clickers
    /// </summary>
    /// <param name="times">count of seconds to generate for</param>
    public void AutoClickNow(int times) {
        // Points and particles are produced only when something was earned.
        ScalableInt tempEarnings = CalculateEarnings(times);
        if (tempEarnings > ScalableInt.Set(0u)) {
            MonoInjector<MainController>.main.AddPoints(tempEarnings);
            MonoInjector<TempGraphicsController>.main.FireRainbowParticle(tempEarnings, MonoInjector<UnicatController>.main.transform.position);
        }
    }

	/// <summary>
	/// Calculates the earnings; For example if it should be called with 60 sec extra, it will display that it would generate the extra amount it would, when user would not quit the app
	/// </summary>
	/// <returns>The earnings.</returns>
	/// <param name="times">count of seconds to calculate for</param>
    public ScalableInt CalculateEarnings(int times) {
        ScalableInt sum = ScalableInt.Set(0u);
        for (int index = 0; index < autoClickers.Length; index++) {
            if (autoClickers[index].getCurrentLevel() > 0) {
                // The product is computed in long and split into base-10000 chunks, so large
                // level-times-seconds values do not overflow.
                long earnings = (long)autoClickers[index].getCurrentLevel() * autoClickers[index].boostFactor * times;
                // Earnings are stored as base-10000 chunks, lowest first: 123456789 becomes 6789,
                // 2345 and 1.
                ScalableInt chunks = ScalableInt.Set(new List<uint> { (uint)(earnings % 10000), (uint)(earnings / 10000 % 10000), (uint)(earnings / 100000000) });
                chunks.TestToTruncate();
                sum += chunks;
            }
        }
        return sum;
    }

    /// <summary>
    /// Checks for affording the auto clickers
    /// </summary>
    public void RefreshAllButtonValidities() {
        for (int index = 0; index < autoClickers.Length; index++) {
            autoClickers[index].refreshButtonValidity();
        }
    }

    void Start() {
        // Needs ListEntryFactory to be registered, which its Awake does. The achievements are
        // created only when 6 setups times 3 groups matches the number of achievement sprites.
        if (achievementsSetUp.Length * MonoInjector<UnicatController>.main.multiplyersForGroups.Length != MonoInjector<ListEntryFactory>.main.achievementImages.Length) {
            Debug.Log("Achievement list set up is wrong!");
        } else {
            achievements = new Achievement[achievementsSetUp.Length * multiplyersForGroups.Length];
            for (int index = 0; index < achievements.Length; index++) {
                achievements[index] = new Achievement();
            }
        }
    }

    float lastTimestamp;
    void Update() {
        // Each pass pays out exactly one second, so a single long frame still yields only one
        // payout.
        if (Time.time - lastTimestamp >= 1f) {
            lastTimestamp = Time.time;
            AutoClickNow(1);

            RefreshAllButtonValidities();
        }
    }

    /// <summary>
    /// What happens on app startup
    /// </summary>
    /// <param name="lastTime"></param>
    public void GenerateOfflineEarnings(DateTime lastTime) {
        GenerateOfflineEarnings(lastTime, true);
    }
    public void GenerateOfflineEarnings(DateTime lastTime, bool showNotification) {
        // Example: an offline storage of 3600 with 5000 seconds away gives 3600 limited and 5000
        // unlimited seconds. A negative gap from an earlier clock clamps to 0.
        int seconds = Mathf.RoundToInt((float)(DateTime.Now - lastTime).TotalSeconds);
        int limitedSeconds = Mathf.Clamp(seconds, 0, MonoInjector<MainController>.main.playerOfflineTimeStorage);

        //limited
        ScalableInt limitedEarnings = CalculateEarnings(limitedSeconds);
        //unlimited
        ScalableInt unlimitedEarnings = CalculateEarnings(seconds);

        if (limitedEarnings > ScalableInt.Set(0u)) {
            // Only the capped amount is paid out.
            AutoClickNow(limitedSeconds);

            if (showNotification) {
                MonoInjector<ViewController>.main.PushInterstitial(
                    new InfoEntry(MonoInjector<ViewController>.main.rainbowIcon),
                    new InfoEntry(MonoInjector<TextModel>.main.normalWelcome + "\n", "bold"),
                    new InfoEntry(MonoInjector<TextModel>.main.earnedSinceLast + "\n"),
                    new InfoEntry(limitedEarnings.GetString(4) + MonoInjector<TextModel>.main.currency, "bold")
                );
            }

            // The second popup shows what the time beyond the cap would have earned.
            if (showNotification && unlimitedEarnings > limitedEarnings) {
                MonoInjector<ViewController>.main.PushInterstitial(
                    new InfoEntry(MonoInjector<TextModel>.main.offlineLimit),
                    new InfoEntry(string.Format(MathController.SecToHourMin(MonoInjector<MainController>.main.playerOfflineTimeStorage), " hr ") + " min\n", "italic"),
                    new InfoEntry(MonoInjector<TextModel>.main.offlineWithoutLimit[0]),
                    new InfoEntry((unlimitedEarnings - limitedEarnings).GetString(4) + MonoInjector<TextModel>.main.currency, "red"),
                    new InfoEntry(MonoInjector<TextModel>.main.offlineWithoutLimit[1] + "\n"),
                    new InfoEntry(MonoInjector<TextModel>.main.GenerateSpecialsText(5))
                );
            }
        }
        // Fairy floss regrows for the capped time even when no points were earned.
        MonoInjector<UnicloudController>.main.GenerateOfflineGrow(limitedSeconds);
    }

    /// <summary>
    /// Number of buy attempts made per upgrade click.
    /// </summary>
    public int buyMultiplyer = 1;
    /// <summary>
    /// Called via Unity - For Upgrade buttons 
    /// </summary>
    /// <param name="number"></param>
    /// <param name="usePremium"></param>
    public void UpgradeAutoClicker(int number, bool usePremium) {
        if (usePremium) {
            Debug.Log("No premium set up so far!");
        } else {
            for (int count = 1; count <= buyMultiplyer; count++) {
                // Checked again on each pass, so purchases stop once points or the level
                // requirement run out, and the remaining passes do nothing.
                if (autoClickers[number].isAllowedToBuy()) {
                    MonoInjector<MainController>.main.playerRBPoints -= autoClickers[number].getPrice();
                    autoClickers[number].Upgrade();
                }
            }
        }

        // Re-evaluates buttons and achievements after every click, including premium clicks.
        RefreshAllButtonValidities();//maybe others became unaffordable ;)
        CheckForAchievementUnlock(true);
    }

    public void CheckForAchievementUnlock(bool showNotification) {
        //Achievement arera
        for (int index = 0; index < MonoInjector<UnicatController>.main.autoClickers.Length; index++) {
            MonoInjector<UnicatController>.main.autoClickers[index].unlockAchievements(showNotification);
        }
    }
}
