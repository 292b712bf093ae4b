/*
 * Builds the two scrolling menus at start: one row per autoclicker for upgrading, and one row per
 * achievement. setUpEntryLists sizes the list container, creates one prefab copy per sprite,
 * stacks the rows downward, and hands each row to a callback that fills in its text, sprite and
 * button listeners. For autoclickers the callback also installs refreshStats and
 * refreshButtonValidity on the matching UnicatController.AutoClicker, so later upgrades and the
 * per-second check update the row. For achievements it installs the earn delegate, which reveals
 * the hidden row. Awake registers the instance so UnicatController.Start can read
 * achievementImages.
 */
using UnityEngine;

public class ListEntryFactory : MonoInjector<ListEntryFactory> {

    /// \anchor ListEntryFactoryl
    /// <summary>
    /// generating menu lists for list prefabs
    /// </summary>
    public GameObject levelUpEntryPrefab;
    /// <summary>
    /// Holder for generating the prefab
    /// </summary>
    public MenuTemplate levelUpList;
    /// <summary>
    /// Sprites shown in the generated entries
    /// </summary>
	public Sprite[] autoclickerImages;
    /// <summary>
    /// generating menu lists for list prefabs
    /// </summary>
    public GameObject achievementEntryPrefab;
    /// <summary>
    /// Holder for generating the prefab
    /// </summary>
    public MenuTemplate achievementList;
    /// <summary>
    /// Sprites shown in the generated entries
    /// </summary>
    public Sprite[] achievementImages;

    void Awake() {
        RegisterInjection(this);
    }

    // Use this for initialization
    void Start() {
        // The three arrays are indexed in parallel by currentIndex below, so any count mismatch
        // skips the whole level-up list instead of building rows with an out-of-range index.
        if (MonoInjector<UnicatController>.main.autoClickers.Length != autoclickerImages.Length || autoclickerImages.Length != MonoInjector<TextModel>.main.autoclickerNames.Length) {
            Debug.LogError("LevelUp items invalid set up!");
        } else {
            // currentIndex is the callback's own parameter, so each listener and delegate created
            // below keeps the index of its own row.
            setUpEntryLists(levelUpEntryPrefab, levelUpList, ref autoclickerImages, delegate (int currentIndex, ListEntryTemplate currentEntryScript) {
                currentEntryScript.relatedText.text = MonoInjector<TextModel>.main.autoclickerNames[currentIndex];
                currentEntryScript.title = "##xmlList:" + currentIndex + ":autoclicker-names";
                currentEntryScript.image.sprite = autoclickerImages[currentIndex];

                // Button 0 takes the premium upgrade path, button 1 opens an info popup and button
                // 2 buys with normal points.
                currentEntryScript.buttons[0].buttonElement.onClick.AddListener(delegate {
                    MonoInjector<UnicatController>.main.UpgradeAutoClicker(currentIndex, true);
                });
                currentEntryScript.buttons[1].buttonElement.onClick.AddListener(delegate {
                    string limitText = string.Empty;
                    // Index 0 has no predecessor, and isAllowedToBuyOfLvl always allows it. Only
                    // later rows therefore show a level limit: the previous autoclicker's name and
                    // the level it must reach.
                    if (currentIndex > 0) {
                        limitText = MonoInjector<TextModel>.main.GenerateLevelUpLimitText(MonoInjector<TextModel>.main.autoclickerNames[currentIndex - 1], MonoInjector<UnicatController>.main.autoClickers[currentIndex].getRequiredLvl().ToString());
                    }

                    // The price and limit lines turn red while their check fails; string.Empty
                    // keeps the default style.
                    MonoInjector<ViewController>.main.PushInterstitial(
                        new InfoEntry(autoclickerImages[currentIndex], "\n" + MonoInjector<TextModel>.main.autoclickerNames[currentIndex] + "\n" + MonoInjector<TextModel>.main.levelWord + MonoInjector<UnicatController>.main.autoClickers[currentIndex].getCurrentLevel(), "bold"),
                        new InfoEntry("+ " + MonoInjector<UnicatController>.main.autoClickers[currentIndex].boostFactor + MonoInjector<TextModel>.main.currencyPerTime + MonoInjector<TextModel>.main.perLevelWord + "\n"),
                        new InfoEntry(MonoInjector<TextModel>.main.costsToUp),
                        new InfoEntry(MonoInjector<UnicatController>.main.autoClickers[currentIndex].getPrice().GetString() + MonoInjector<TextModel>.main.currency + "\n", MonoInjector<UnicatController>.main.autoClickers[currentIndex].isAllowedToBuyOfPrice() ? string.Empty : "red"),
                        new InfoEntry(limitText + "\n", MonoInjector<UnicatController>.main.autoClickers[currentIndex].isAllowedToBuyOfLvl() ? string.Empty : "red"),
                        new InfoEntry(MonoInjector<TextModel>.main.GenerateSpecialsText(currentIndex) + "\n")
                    );
                });
                currentEntryScript.buttons[2].buttonElement.onClick.AddListener(delegate {
                    MonoInjector<UnicatController>.main.UpgradeAutoClicker(currentIndex, false);
                });

                // Upgrade calls refreshStats and RefreshAllButtonValidities calls
                // refreshButtonValidity, so both must be installed before either runs. Example:
                // level 3 with boostFactor 5 shows "+ 15" followed by currencyPerTime.
                MonoInjector<UnicatController>.main.autoClickers[currentIndex].refreshStats = delegate {
                    currentEntryScript.subTemplates[0].relatedText.text = MonoInjector<TextModel>.main.levelWord + MonoInjector<UnicatController>.main.autoClickers[currentIndex].getCurrentLevel();
                    currentEntryScript.subTemplates[1].relatedText.text = "+ " + (MonoInjector<UnicatController>.main.autoClickers[currentIndex].getCurrentLevel() * MonoInjector<UnicatController>.main.autoClickers[currentIndex].boostFactor) + MonoInjector<TextModel>.main.currencyPerTime;
                    currentEntryScript.buttons[2].relatedText.text = MonoInjector<UnicatController>.main.autoClickers[currentIndex].getPrice().GetString(2);
                };
                MonoInjector<UnicatController>.main.autoClickers[currentIndex].refreshButtonValidity = delegate {
                    bool price = MonoInjector<UnicatController>.main.autoClickers[currentIndex].isAllowedToBuyOfPrice();
                    bool lvl = MonoInjector<UnicatController>.main.autoClickers[currentIndex].isAllowedToBuyOfLvl();
                    // The buy button is clickable only when both checks pass. The price text turns
                    // red on price alone, and the button's subTemplate 0 appears when the level
                    // requirement is what blocks the purchase.
                    currentEntryScript.buttons[2].buttonElement.interactable = lvl && price;
                    currentEntryScript.buttons[2].relatedText.color = (price ? ViewController.defaultTextColor : new Color(1f, 0f, 0f));
                    currentEntryScript.buttons[2].subTemplates[0].gameObject.SetActive(!lvl);
                };

                // Run once so the new row shows the current level, price and button state right
                // away.
                MonoInjector<UnicatController>.main.autoClickers[currentIndex].refreshStats();
                MonoInjector<UnicatController>.main.autoClickers[currentIndex].refreshButtonValidity();
            });
        }

        // Each achievement row reads its name and sprite by the same index, so a count mismatch
        // skips the whole achievement list.
        if (achievementImages.Length != MonoInjector<TextModel>.main.achievementNames.Length) {
            Debug.LogError("Achievement items invalid set up!");
        } else {
            setUpEntryLists(achievementEntryPrefab, achievementList, ref achievementImages, delegate (int currentIndex, ListEntryTemplate currentEntryScript) {
                // Achievements are laid out in groups of autoclickerNames.Length. With 6 names,
                // index 13 gives downGroupedIndex 1 and groupIndex 2, which is the second
                // autoclicker's third threshold. The subtraction loop gives the same value as the
                // remainder.
                int downGroupedIndex = currentIndex;
                while (downGroupedIndex >= MonoInjector<TextModel>.main.autoclickerNames.Length) {
                    downGroupedIndex -= MonoInjector<TextModel>.main.autoclickerNames.Length;
                }
                int groupIndex = currentIndex / MonoInjector<TextModel>.main.autoclickerNames.Length;

                // A row stays hidden as "???" with the prefab's sprite until earn runs.
                currentEntryScript.relatedText.text = "???";

                // Relies on UnicatController.achievements already holding an Achievement at this
                // index. earn marks it earned and reveals the name, title and sprite; only with
                // showNotification does it vibrate and show a popup.
                MonoInjector<UnicatController>.main.achievements[currentIndex].earn = delegate(bool showNotification) {
                    MonoInjector<UnicatController>.main.achievements[currentIndex].earned = true;
                    currentEntryScript.relatedText.text = MonoInjector<TextModel>.main.achievementNames[currentIndex];
                    currentEntryScript.title = "##xmlList:" + currentIndex + ":achievement-names";
                    currentEntryScript.image.sprite = achievementImages[currentIndex];

                    if (showNotification) {
                        Handheld.Vibrate();
                        MonoInjector<ViewController>.main.PushInterstitial(
                            new InfoEntry(achievementImages[currentIndex]),
                            new InfoEntry(MonoInjector<TextModel>.main.achievementCongrats),
                            new InfoEntry(currentEntryScript.relatedText.text, "bold")
                        );
                    }
                };

                // The popup reads relatedText and the sprite at click time, so it shows "???"
                // before the achievement is earned and the real name afterward. The third line
                // states how many buys the achievement needs.
                currentEntryScript.buttons[0].buttonElement.onClick.AddListener(delegate {
                    MonoInjector<ViewController>.main.PushInterstitial(
                        new InfoEntry(currentEntryScript.relatedText.text, "bold"),
                        new InfoEntry(currentEntryScript.image.sprite),
                        new InfoEntry(MonoInjector<TextModel>.main.GenerateLevelUpLimitText(MonoInjector<TextModel>.main.autoclickerNames[downGroupedIndex], MonoInjector<UnicatController>.main.autoClickers[downGroupedIndex].getBuyCountForAchievements(groupIndex).ToString()))
                    );
                });
            });

            // Silently earns every achievement the current levels already meet, so restored
            // progress appears without popups.
            MonoInjector<UnicatController>.main.CheckForAchievementUnlock(false);
        }
    }

    /// \anchor ListEntryFactorysetupentrylists
    /// <summary>
    /// Generate entry list preview with items (game objects with different buttons and templates)
    /// </summary>
    /// <param name="prefab">Game object to dynamically generate new objects with different (unique) buttons and templates</param>
    /// <param name="listObject">List where generated objects where put under</param>
    /// <param name="images">Images to display of the generated object(=count of list)</param>
    /// <param name="forEveryEntry">For every element in it you can set up what happens with the different ennumerations of the prefab</param>
    void setUpEntryLists(GameObject prefab, MenuTemplate listObject, ref Sprite[] images, System.Action<int, ListEntryTemplate> forEveryEntry) {
        // When the list has sub templates, its original height is kept as a header band above the
        // rows.
        float subTemplatesHeight = 0f;
        if (listObject.subTemplates.Length > 0) {
            subTemplatesHeight = listObject.rectTransform.sizeDelta.y;
        }

        // Example: an entry height of 100, 6 images and a 50-high header give a list height of
        // 650.
        listObject.rectTransform.sizeDelta = new Vector2(listObject.rectTransform.sizeDelta.x, prefab.GetComponent<ListEntryTemplate>().rectTransform.sizeDelta.y * images.Length + subTemplatesHeight);
        // images only supplies the row count; the callback decides what each row shows.
        for (int currentIndex = 0; currentIndex < images.Length; currentIndex++) {
            GameObject tempLevelUp = Instantiate(prefab);
            ListEntryTemplate currentEntryScript = tempLevelUp.GetComponent<ListEntryTemplate>();
            // false keeps the prefab's local position, rotation and scale instead of keeping its
            // world placement.
            currentEntryScript.rectTransform.SetParent(listObject.rectTransform, false);

            // Rows stack downward below the header; with the numbers above, row 2 sits at y =
            // -250.
            currentEntryScript.rectTransform.anchoredPosition = new Vector2(0f, -1 * currentIndex * currentEntryScript.rectTransform.sizeDelta.y - subTemplatesHeight);

            forEveryEntry(currentIndex, currentEntryScript);
        }
    }
}
