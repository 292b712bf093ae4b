/*
 * Holds every localized string the game shows and fills it from a language XML file through
 * LanguageService. Awake registers the instance for injection. Start picks German or English from
 * the system language and calls ChangeLanguage. ChangeLanguage moves the language toggle, reads
 * all fields, then writes text into each MenuTemplate whose title carries an #xml: or #xmlList
 * tag. The Generate methods build display strings from the loaded templates, so they need
 * ChangeLanguage to have run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

public class TextModel : MonoInjector<TextModel> {

    public string language;
    public ToggleBarTemplate languageSelectionToggle;

    //桁上げに使う間の文字
    public string didgitOperator;

    public string[] timeShort;

    //Style
    public string infoButtonText;
    public string mainMenu;
    public string autoclickerMenu;
    public string achievementsMenu;
    public string premiumMenu;
    public string howToMenu;

    public string levelWord;
    public string perLevelWord;
    public string costsToUp;

    //通貨
    public string currency;
    public string currencyPerTime;
    public string currencyPerTap;

    //Texts
    private string[] didgitSuffix;
    private string toGenerateLvlRequire;
    public string achievementCongrats;

    public string[] autoclickerNames;
    public string[] autoclickerSpecials;

    public string[] achievementNames;

    //リワード広告
    public string firstWelcome;
    public string firstWelcomeText;
    public string buttenToSupport;
    public string[] boostBackForSupport;
    public string thanksForSupport;
    public string giftForSupport;
    public string errorWhileSupport;
    public string chanceOfSupport;
    public string pleaseFinishSupport;

    #region oflline earning
    public string normalWelcome;
    public string earnedSinceLast;
    public string offlineLimit;
    public string[] offlineWithoutLimit;
    #endregion



    //フェアリーフロス
    string toGenerateFairyFlossText;

    //ブーストタイマー
    string toGenerateBoostText;

    //チュートリアル関連
    public string tutorial_fairyFloss;

    void Awake() {

        RegisterInjection(this);

    }

    // Use this for initialization
    void Start() {

        switch (Application.systemLanguage) {
            case SystemLanguage.German:
                ChangeLanguage("german");
                break;
            default:
                ChangeLanguage("english");
                break;

        }

    }



    /* 
     * ジェネレートするやつら
     */

    //レベル制限がかかってろ場合に出る説明文
    public string GenerateLevelUpLimitText(string nameOfRequired, string requiredLvl) {

        // The loaded template receives the required item's name as {0} and the level as {1}.
        return string.Format(toGenerateLvlRequire, nameOfRequired, requiredLvl);

    }

    public string GenerateAchievementCongrats(string name) {

        return achievementCongrats + name;

    }
    //スペシャルアビリティの説明を生成地下場合に必要だよ
    public string GenerateSpecialsText(int index) {

        // The special-ability template at this index takes the autoclicker name at the same index
        // as {0}. Both lists are read in XML order, so the index must be valid in both.
        return string.Format(autoclickerSpecials[index], autoclickerNames[index]);

    }

    //接尾辞を表示する場合にかかってろ処理を表示
    public string GenerateDidgitStepSuffix(int hiddenSteps) {

        //表示とデータの食い違いが出ないならば、そのまま何も表示しない

        if (hiddenSteps < 1) {

            // Zero or negative steps mean the number is shown in full, so no suffix is needed.
            return string.Empty;

        }
        //もし何数にもならなかったのならそのまま表示

        else if (hiddenSteps <= didgitSuffix.Length) {

            // Steps from 1 up to the list length map straight onto the loaded suffixes, with step
            // 1 giving the first entry.
            return didgitSuffix[hiddenSteps - 1];

        }

        //再来関数的に末尾がaaaとなっていくようにStringを結合する
        else {

            // Past the list, steps are renumbered from zero: with a list of length L, step L+1
            // becomes 0.
            hiddenSteps -= (didgitSuffix.Length + 1);

            List<int> letterCodes = new List<int>();

            // Converts the renumbered value to base 26 with the digits a to z, least significant
            // first. The Count check makes 0 still yield one letter.
            while (hiddenSteps > 0 || letterCodes.Count == 0) {

                int quotient = Mathf.FloorToInt(hiddenSteps / 26f);

                // Worked values: 0 gives a and 25 gives z, while 26 gives the codes a then b,
                // which read back as ba.
                letterCodes.Add(hiddenSteps - quotient * 26 + 97);

                hiddenSteps = quotient;

            }     
            
            string returnText = string.Empty;

            for(int i = letterCodes.Count - 1; i >= 0; i--) {

                returnText += (char)letterCodes[i];

            }

            // The letters get a leading space and a trailing asterisk, so 0 becomes " a*".
            returnText = " " + returnText + "*";

            return returnText;

        }

    }

    //タブパワーのテキストを生成する
    public string GenerateTabPowerPointsText() {

        // Appends the localized per-tap label to the tap power value formatted with the argument
        // 2.
        return MainController.main.playerCurrentTabPower.GetString(2) + currencyPerTap;

    }

    //フェアリーフロスのテキストを生成する
    public string GenerateFairyFlossText() {

        // The fairy floss template receives the level times the current boost add as {0}.
        return string.Format(toGenerateFairyFlossText, (MainController.main.playerFairyFlossLvl * UnicloudController.main.currentBoostAdd).ToString());

    }

    //ブースト残り時間のテキストを計算する
    public string GenerateBoostPointsText() {

        // {0} is the current boost, and {1} is the remaining lifespan rounded to a whole number.
        return string.Format(toGenerateBoostText,
            MainController.main.playerCurrentBoost.GetString(2),
            Mathf.RoundToInt(MainController.main.playerBoostCurrentLifespan).ToString()
            );

    }

    public void ChangeLanguage(string language) {

        // A known name moves the toggle to its button, with 0 for German and 1 for English. An
        // empty name is resolved from the system language without touching the toggle. Any other
        // name falls back to English.
        switch (language) {

            case "german":
                languageSelectionToggle.SetTo(0);
                break;

            case "english":
                languageSelectionToggle.SetTo(1);
                break;

            case "":
                switch (Application.systemLanguage) {
                    case SystemLanguage.German:
                        language = "german";
                        break;
                    default:
                        language = "english";
                        break;

                }
                break;

            default:
                language = "english";
                languageSelectionToggle.SetTo(1);
                break;
        }

        // After the switch, the stored name is always either german or english.
        this.language = language;

        // A new service is made for each call and stays open until CloseLanguageLoad at the end,
        // so every lookup must come before that.
        LanguageService lsv = new LanguageService();

        lsv.LoadLanguage(language);

        didgitOperator = lsv.GetSingleText("didgit-operator");

        timeShort = lsv.GetTextList("times-short");

        //スタイル
        infoButtonText = lsv.GetSingleText("info-button");

        mainMenu = lsv.GetSingleText("main-menu");
        autoclickerMenu = lsv.GetSingleText("autoclicker-menu");
        achievementsMenu = lsv.GetSingleText("achivements-menu");
        premiumMenu = lsv.GetSingleText("premium-menu");
        howToMenu = lsv.GetSingleText("howto-menu");

        levelWord = lsv.GetSingleText("level-word");
        perLevelWord = lsv.GetSingleText("per-level-word");
        costsToUp = lsv.GetSingleText("costs-to-up");

        currency = lsv.GetSingleText("currency");
        currencyPerTime = lsv.GetSingleText("currency-per-time");
        currencyPerTap = lsv.GetSingleText("tap-power");

        //Texts

        //code上では、この配列の直後に一つ* を足した記号を代入する。
        didgitSuffix = lsv.GetTextList("didgit-suffix");

        achievementCongrats = lsv.GetSingleText("achievement-congrats");

        autoclickerNames = lsv.GetTextList("autoclicker-names");
        autoclickerSpecials = lsv.GetTextList("autoclicker-specials");

        toGenerateLvlRequire = lsv.GetSingleText("to-generate-level-up-limit");
        toGenerateFairyFlossText = lsv.GetSingleText("to-generate-fairy-floss-text");
        toGenerateBoostText = lsv.GetSingleText("to-generate-current-boost-text");

        achievementNames = lsv.GetTextList("achievement-names");

        firstWelcome = lsv.GetSingleText("first-welcome");
        firstWelcomeText = lsv.GetSingleText("first-welcome-text");
        // Only the first child of advert-button is used.
        buttenToSupport = lsv.GetTextList("advert-button")[0];

        boostBackForSupport = lsv.GetTextList("boost-back-support");

        thanksForSupport = lsv.GetSingleText("thanks-for-support");
        giftForSupport = lsv.GetSingleText("gift-for-support");
        errorWhileSupport = lsv.GetSingleText("error-while-support");

        chanceOfSupport = lsv.GetSingleText("remember-chance-support");
        pleaseFinishSupport = lsv.GetSingleText("please-finish-support");

        normalWelcome = lsv.GetSingleText("normal-welcome");
        earnedSinceLast = lsv.GetSingleText("earned-since-last");
        offlineLimit = lsv.GetSingleText("offline-limit");
        offlineWithoutLimit = lsv.GetTextList("offline-without-limit");

        tutorial_fairyFloss = lsv.GetSingleText("tutorial-fairy-floss");

        //全部のULで呼び出し

        MenuTemplate[] valuesToShow = Resources.FindObjectsOfTypeAll<MenuTemplate>();
        // FindObjectsOfTypeAll also returns inactive templates, so hidden menus are localized too.
        foreach(MenuTemplate v in valuesToShow) {

            // Templates without a related Text have nothing to write to and are skipped.
            if(v.relatedText != null) {

                // "#xml:" needs the colon right after xml, so #xmlList titles fall through to the
                // next branch.
                if (v.title.Contains("#xml:")) {

                    try {

                        // For the title "Main #xml:main-menu.label", the text after "#xml:" is cut
                        // at the first space or dot, which gives the tag main-menu.
                        string xmlTag = v.title.Split(new[] { "#xml:" }, StringSplitOptions.None)[1].Split(new[] { ' ', '.' })[0];

                        v.relatedText.text = lsv.GetSingleText(xmlTag);

                    }
                    catch (Exception ex) {

                        // A missing node throws inside GetSingleText. The error is logged, this
                        // element keeps its old text, and the loop goes on.
                        Debug.LogError(ex);

                    }

                }

                else if (v.title.Contains("#xmlList")) {

                    try {

                        // For "#xmlList:2:autoclicker-names", the part after the marker split on
                        // colons gives an empty first item, then the index 2, then the tag.
                        string[] xmlTag = v.title.Split(new[] { "#xmlList" }, StringSplitOptions.None)[1].Split(new[] { ' ', '.' })[0].Split(':');
                        // Index and tag come from the fixed positions 1 and 2. A bad number or an
                        // out-of-range index throws and is logged below.
                        v.relatedText.text = lsv.GetTextList(xmlTag[2])[int.Parse(xmlTag[1])];

                    }
                    catch (Exception ex) {

                        Debug.LogError(ex);

                    }

                }

            }

        }

        // Runs last because it drops the document that all the lookups above read from.
        lsv.CloseLanguageLoad();

    }

}
