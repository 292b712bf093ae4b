/*
 * Plays each game job end to end through the command-line player. The strings passed to Play use
 * PlayerLoop.Command's syntax, such as tap, drag, click, wait, focus and key, and most commands
 * end with a frame. Assertions read either model singletons such as MainController.main or the
 * text from Screen, whose lines follow PlayerLoop.Show: a slash-joined object path, a colon and
 * the component description. Every test begins with StartGame, and most call CloseAll before
 * playing, since an open pop-up stops a tap from scoring, as J02 and J11 show.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of ../shared/JOBS.md, played through the scene as a player would.
/// </summary>
public class JobTests : GameTest {

    [Fact]
    public void J01_FirstStartWelcomesInTheSystemLanguage() {
        // Application.systemLanguage picks German for any LANG that starts with de, and this
        // setting holds for the whole process.
        Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
        StartGame();
        Assert.Contains("Text: \"Willkommen auf der Regenbogenwiese!\" [bold] [italic]", Screen());
        Assert.Equal("german", TextModel.main.language);
        Assert.Equal(0.5f, MusicController.main.getVolume());
    }

    [Fact]
    public void J02_TappingTheUnicornEarnsTapPowerAndBoost() {
        StartGame();
        // A tap sends a Began touch at the collider for one frame and an Ended touch the next;
        // made before CloseAll, it must earn nothing.
        Play("tap Unicorn");
        Assert.Equal("0", Points());
        CloseAll();
        MainController.main.playerCurrentBoost = ScalableInt.Set(4u);
        MainController.main.playerBoostCurrentLifespan = 20;
        // Each tap now pays tap power 1 plus boost 4, so the particle shows + 5 and two taps give
        // 10; the lifespan of 20 keeps the boost alive through both.
        Play("tap Unicorn", "tap UnicornHead");
        Assert.Equal("10", Points());
        Assert.Equal("10", MainController.main.totalCollectedPoints.GetString());
        string screen = Screen();
        Assert.Contains("RainbowParticle(Clone): \"+ 5\"", screen);
        Assert.Contains("ScoreText: \"10 rainbows\"", screen);
        // 1.1 s is 33 frames at 30 per second, long enough for the particle to go.
        Play("wait 1.1");
        Assert.DoesNotContain("RainbowParticle", Screen());
        // With the menu open, the tap must not score, so the total stays at 10.
        Play("click MenuButton", "tap Unicorn");
        Assert.Equal("10", Points());
    }

    [Fact]
    public void J03_FairyFlossGivesABoostThatRunsOutAndRegrows() {
        StartGame();
        CloseAll();
        // The drag runs a Began frame and a Moved frame, then 0.2 × 30 = 6 paced frames over the
        // unicorn; one floss gives a boost of 1 and leaves 2 of 3.
        Play("drag Unicloud Unicorn 0.2");
        Assert.Equal("1", MainController.main.playerCurrentBoost.GetString());
        // The range allows for the frames the drag itself ran against the 20 s lifespan.
        Assert.InRange(MainController.main.playerBoostCurrentLifespan, 19, 20);
        Assert.Equal(2, UnicloudController.main.currentFairyFlossCount);
        string screen = Screen();
        Assert.Contains("BoostText: \"1 rainbows per tap + 1 boost for 20 s\"", screen);
        Assert.Contains("FairyFlossCount: \"2 / 3\"", screen);

        // Both timers are cut to 0.05 s, so wait 0.1, three frames of about 0.033 s, lets the
        // floss regrow to 3 and the boost run out.
        UnicloudController.main.currentFairyFlossRespawnTime = 0.05f;
        MainController.main.playerBoostCurrentLifespan = 0.05f;
        Play("wait 0.1");
        Assert.Equal(3, UnicloudController.main.currentFairyFlossCount);
        Assert.Equal("0", MainController.main.playerCurrentBoost.GetString());
        Assert.Contains("BoostText: \"1 rainbows per tap\"", Screen());
    }

    [Fact]
    public void J04_AutoclickersAreBoughtWhenPointsAndLevelsAllow() {
        StartGame();
        CloseAll();
        MainController.main.AddPoints(ScalableInt.Set(1000000u));
        // click takes its index among active, interactable buttons of that name, so Info 1 is the
        // second Info button; the red text shows that clicker is still locked.
        Play("wait 1", "tap Unicat", "click Info 1");
        Assert.Contains("Text: \"Needs Glitter Mouse at level 2.\\n\" [red]", Screen());
        CloseAll();
        // The first mouse level costs 500, so 1,000,000 − 500 = 999,500 is left; tap power rises
        // from 1 to 2.
        Play("click Buy 0");
        UnicatController.AutoClicker mouse = UnicatController.main.autoClickers[0];
        Assert.Equal(1, mouse.getCurrentLevel());
        Assert.Equal("550", mouse.getPrice().GetString());
        Assert.Equal("999,500", Points());
        Assert.Equal("2", MainController.main.playerCurrentTabPower.GetString());
        Assert.Contains("Level: \"Level 1\"", Screen());

        // Buy 1 means the second clickable Buy button, and which button that is can change as
        // clickers unlock, so the levels are checked per clicker rather than per click.
        Play("click x10", "click Buy 0", "click Buy 1", "click Buy 1");
        Assert.Equal(11, mouse.getCurrentLevel());
        Assert.Equal(5, UnicatController.main.autoClickers[1].getCurrentLevel());
        Assert.Equal(2, UnicatController.main.autoClickers[2].getCurrentLevel());
        Assert.Equal(5, UnicloudController.main.maxFairyFloss);
        Assert.Equal("57", MainController.main.playerCurrentTabPower.GetString());
        Assert.Contains("Earnings: \"+ 11 rainbows/s\"", Screen());
    }

    [Fact]
    public void J05_AchievementsUnlockOnceWithACongratulation() {
        StartGame();
        CloseAll();
        MainController.main.AddPoints(ScalableInt.Set(new System.Collections.Generic.List<uint> { 0, 0, 0, 1 }));
        string output = Play("wait 1", "tap Unicat", "click x100", "click Buy 0");
        Assert.Equal(100, UnicatController.main.autoClickers[0].getCurrentLevel());
        Assert.Contains("Text: \"Mouse Friend\\n\" [bold]", output + Screen());
        // Assert.Single checks that the unlock vibrates exactly once, not once for every level
        // bought.
        Assert.Single(output.Split('\n'), line => line.Contains("Device: vibrates"));
        Assert.Contains("Text: \"Achievement unlocked!\"", Screen());
        CloseAll();
        Play("click MenuAchievements");
        string screen = Screen();
        Assert.Contains("AchievementEntry(Clone)/Name: \"Mouse Friend\"", screen);
        Assert.Contains("AchievementEntry(Clone)/Name: \"???\"", screen);
        Assert.Contains("TotalPoints/TotalPointsText: \"1,000,000 M rainbows\"", screen);
        Play("click Info 0");
        Assert.Contains("Text: \"Needs Glitter Mouse at level 60.\\n\"", Screen());
    }

    [Fact]
    public void J06_TimeAwayEarnsAndKillsAnOldBoost() {
        StartGame();
        CloseAll();
        UnicatController.main.autoClickers[3].SetData(1, ScalableInt.Set(2000u), ScalableInt.Set(200u), 1.3m);
        MainController.main.playerCurrentBoost = ScalableInt.Set(1u);
        // The boost lasts 0.5 s while the player stays away 2 s, so coming back must reset it to
        // 0.
        MainController.main.playerBoostCurrentLifespan = 0.5f;
        MainController.main.playerBoostDuration = 0.5f;
        // focus off and focus on send OnApplicationFocus with false and then true to every
        // MonoBehaviour; wait 2 runs 60 paced frames between them.
        Play("focus off", "wait 2");
        ScalableInt before = MainController.main.playerRBPoints;
        Play("focus on");
        string gain = (MainController.main.playerRBPoints - before).GetString();
        // Either gain is accepted, but the welcome text must show the same figure that was added.
        Assert.Contains(gain, new[] { "100", "150" });
        Assert.Equal("0", MainController.main.playerCurrentBoost.GetString());
        string screen = Screen();
        Assert.Contains("Text: \"Welcome back!\\n\" [bold]", screen);
        Assert.Contains("Text: \"" + gain + " rainbows\\n\" [bold]", screen);
    }

    [Fact]
    public void J07_ASaveRestoresTheGame() {
        StartGame();
        CloseAll();
        MainController.main.AddPoints(ScalableInt.Set(1234u));
        // This one pass sets every saved part (a purchase, the language, the volume and a floss
        // boost), and focus off must then write all three save files.
        Play("wait 1", "tap Unicat", "click Buy 0", "click MenuPreferences", "click German", "slide MusicSlider 0.8", "click MenuButton", "drag Unicloud Unicorn 0.1", "focus off");
        foreach (string file in new[] { "data1.uni", "data2.uni", "data3.uni" }) {
            Assert.True(File.Exists(Path.Combine(folder, file)), file);
        }

        StartGame();
        Assert.Equal(1, UnicatController.main.autoClickers[0].getCurrentLevel());
        // 1.234 is 1,234 written with the German thousands separator chosen before saving.
        Assert.Equal("1.234", MainController.main.totalCollectedPoints.GetString());
        // 1,234 minus the 500 paid for the first mouse level leaves 734.
        Assert.True(MainController.main.playerRBPoints >= ScalableInt.Set(734u));
        Assert.Equal("1", MainController.main.playerCurrentBoost.GetString());
        Assert.Equal(2, UnicloudController.main.currentFairyFlossCount);
        Assert.Equal("german", TextModel.main.language);
        Assert.Equal(0.8f, MusicController.main.getVolume());
        Assert.Empty(ViewController.main.pendingInfos);
        CloseAll();
        Play("drag Unicloud Unicorn 0.1");
        // The new floss adds to the restored boost of 1 rather than replacing it.
        Assert.Equal("2", MainController.main.playerCurrentBoost.GetString());
    }

    [Fact]
    public void J08_LanguageSwitchesLabelsListsAndNumbers() {
        StartGame();
        CloseAll();
        MainController.main.AddPoints(ScalableInt.Set(1234u));
        Play("click MenuButton", "click German");
        Assert.Contains("MenuTitle: \"Einstellungen\"", Screen());
        Play("click MenuLevelUp");
        string screen = Screen();
        Assert.Contains("MenuLevelUp/Text: \"Freunde\"", screen);
        Assert.Contains("MenuTitle: \"Freunde\"", screen);
        Assert.Contains("Name: \"Glitzermaus\"", screen);
        // German groups thousands with a dot, and English with a comma.
        Assert.Contains("ScoreText: \"1.234 Regenbögen\"", screen);
        Play("click MenuPreferences", "click English");
        screen = Screen();
        Assert.Contains("MenuLevelUp/Text: \"Friends\"", screen);
        Assert.Contains("MenuTitle: \"Settings\"", screen);
        Assert.Contains("ScoreText: \"1,234 rainbows\"", screen);
    }

    [Fact]
    public void J09_MusicPlaysTheIntroThenTheLoopAndFollowsTheSlider() {
        StartGame();
        // 1.2 s is 36 frames, enough for the intro to play and the theme to be queued after it.
        string output = Play("wait 1.2");
        Assert.Contains("Sound: plays intro once", output);
        Assert.Contains("Sound: plays theme after 4 s", output);
        CloseAll();
        Play("click MenuButton");
        // Sliding to 0 stops the theme, and a later nonzero value starts again with the intro at
        // that volume.
        Assert.Contains("Sound: stops theme", Play("slide MusicSlider 0"));
        output = Play("slide MusicSlider 0.8");
        Assert.Contains("Sound: plays intro once at volume 0.8", output);
        Assert.Equal(0.8f, MusicController.main.getVolume());
    }

    [Fact]
    public void J10_TheMenuOpensChangesPagesAndCloses() {
        StartGame();
        CloseAll();
        // Fifteen frames let the menu slide in to anchoredPosition zero.
        Play("click MenuButton", "wait 0.5");
        MenuTemplate menu = ViewController.main.mainMenu;
        Assert.Equal(Vector2.zero, menu.rectTransform.anchoredPosition);
        Assert.NotEqual(Color.white, menu.relatedText.color);
        string screen = Screen();
        Assert.Contains("MenuTitle: \"Settings\"", screen);
        Assert.Contains("MenuButton/CloseIcon", screen);
        Play("click MenuAchievements");
        Assert.Contains("MenuTitle: \"Achievements\"", Screen());
        // key puts Escape into Input.keysDown for the frame that Command runs next, and Frame
        // clears it afterwards, so the key counts only once.
        Play("key Escape", "wait 0.5");
        Assert.Null(ViewController.main.currentMenuTemplate);
        // A closed menu lies off to the right, beyond x 900 on the 1080-wide screen.
        Assert.True(menu.rectTransform.anchoredPosition.x > 900);
        Play("key Menu");
        Assert.Equal("Preferences", ViewController.main.currentMenuTemplate.title);
    }

    [Fact]
    public void J11_PopUpsQueueAndCloseOneByOne() {
        StartGame();
        // The tutorial queues behind the rainbow pop-up already open, so its text must not show
        // until that pop-up is clicked away.
        ViewController.main.ShowTut_FairyFloss();
        string screen = Screen();
        Assert.Contains("Image: <rainbow>", screen);
        Assert.DoesNotContain("Drag a fairy floss", screen);
        Play("tap Unicorn");
        Assert.Equal("0", Points());
        Play("click InterstitialButton(Clone)");
        screen = Screen();
        Assert.Contains("Text: \"Drag a fairy floss", screen);
        Assert.DoesNotContain("Image: <rainbow>", screen);
        Play("click InterstitialButton(Clone)");
        Assert.DoesNotContain("Interstitial", Screen());
        // Once the last pop-up closes, the main menu must take input again.
        Assert.True(ViewController.main.mainMenuCanvasGroup.interactable);
        ButtonTemplate prefab = ViewController.main.interstitialButtonPrefab.GetComponent<ButtonTemplate>();
        // The copy must still get a rectTransform after the prefab's field is cleared.
        prefab.rectTransform = null;
        Assert.NotNull(UnityEngine.Object.Instantiate(prefab).rectTransform);
    }

    [Fact]
    public void J12_TheSpeechBubbleBringsTheBoostBackAfterAVideo() {
        StartGame();
        CloseAll();
        // After 66 frames, the boost of 6 is set to run out within the next 0.1 s, and that must
        // bring up the speech bubble.
        Play("wait 2.2");
        MainController.main.playerCurrentBoost = ScalableInt.Set(6u);
        MainController.main.playerBoostCurrentLifespan = 0.05f;
        Play("wait 0.1");
        Assert.Contains("Speechbubble: <speechbubble>", Screen());
        Play("drag Unicloud Unicorn 0.1", "tap Speechbubble");
        string screen = Screen();
        Assert.Contains("Text: \"Quick paws!", screen);
        Assert.Contains("InterstitialButton(Clone)/Text: \"Watch a video\"", screen);
        // Index 0 chooses the first InterstitialButton(Clone), the one labelled Watch a video.
        Assert.Contains("Advertisement: shows rewardedVideo", Play("click InterstitialButton(Clone) 0"));
        Assert.Contains("Text: \"Thank you for your support!\\n\"", Screen());
        Play("click InterstitialButton(Clone)");
        Assert.Equal("6", MainController.main.playerCurrentBoost.GetString());
        Assert.False(InputController.main.offFocusBecauseAdvert);
        Assert.DoesNotContain("Speechbubble", Screen());
    }

    [Fact]
    public void J13_TheSupportVideoThanksWithAGiftOnceTheAdsAreReady() {
        StartGame();
        CloseAll();
        Play("click MenuButton", "click MenuPremium", "click Support");
        // Before any wait, the advertisement cannot be shown, and Support must say so.
        Assert.Contains("Text: \"The video could not be shown.", Screen());
        CloseAll();
        Play("wait 2.2");
        MainController.main.AddPoints(ScalableInt.Set(50000u));
        // After 2.2 s the video works, and closing the thank-you must leave 50,000 + 2,000 =
        // 52,000.
        Play("click Support");
        Assert.Contains("Text: \"\\n+ 2,000 rainbows\\n\"", Screen());
        Play("click InterstitialButton(Clone)");
        Assert.Equal("52,000", Points());
    }

    [Fact]
    public void J14_TheHowToShowsThreeTutorials() {
        StartGame();
        CloseAll();
        Play("click MenuButton", "click MenuHowto", "click TutBasics");
        Assert.Contains("Text: \"Tap the unicorn to collect rainbows.", Screen());
        CloseAll();
        Play("click TutFairyFloss");
        Assert.Contains("Text: \"Candy Fairy: the fairy floss level rises by 5 per level.", Screen());
        CloseAll();
        Play("click TutOfflineTime");
        Assert.Contains("Text: \"1 h 0 min\" [italic]", Screen());
    }

    [Fact]
    public void J15_TheTimeCodeOpensTheDevPanel() {
        StartGame();
        CloseAll();
        // The code is read by reflection from the private field valid1, so the test follows
        // whatever code DevModeController holds.
        int[] code = (int[])typeof(DevModeController).GetField("valid1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(DevModeController.main);
        Play("click MenuButton");
        foreach (int step in code) {
            Play("click Dev" + step);
        }
        string screen = Screen();
        Assert.Contains("Text: \"DevMode access granted!\\n\"", screen);
        Assert.Contains("GUI button #", screen);
        // gui sets GUI.pressed and runs one frame; if no OnGUI button took the label, Command
        // prints that no such button exists.
        Play("gui #", "gui Rb + 1K");
        Assert.Equal("1,000", Points());
        Play("gui /", "gui log0X", "gui Copy");
        Assert.True(File.Exists(Path.Combine(folder, "log0X-copy")));
    }

    [Fact]
    public void J16_TheLogBecomesLogTxtUnlessAnErrorWasLogged() {
        StartGame();
        MainController.main.AddPoints(ScalableInt.Set(5u));
        Play("focus off", "quit");
        // On quit, the collected log is saved as log.txt, in blocks headed #TYPE and #MESSAGE.
        Assert.Contains("#TYPE:\nLog\n#MESSAGE:\nSAVE: Open", File.ReadAllText(Path.Combine(folder, "log.txt")));
        File.Delete(Path.Combine(folder, "log.txt"));

        StartGame();
        // Once an error has been logged, quitting must leave log0X in place of log.txt.
        Debug.LogError("broken");
        Play("quit");
        Assert.False(File.Exists(Path.Combine(folder, "log.txt")));
        Assert.Contains("#MESSAGE:\nbroken", File.ReadAllText(Path.Combine(folder, "log0X")));
    }

    [Fact]
    public void J17_TheSkyFollowsTheTimeOfDay() {
        StartGame();
        SkyController sky = Resources.FindObjectsOfTypeAll<SkyController>()[0];
        // This gives the time of day as a fraction, for example 18:30 gives 18 / 24 + 30 / 1440 =
        // 0.75 + 0.0208 = 0.7708.
        float now = DateTime.Now.Hour / 24f + DateTime.Now.Minute / 1440f;
        Assert.Equal(sky.skyCurve.Evaluate(now), sky.sky.color.a, 2);
        Assert.Equal(sky.sunriseCurve.Evaluate(now), sky.sunrise.color.a, 2);
        // The alpha is pushed to the far end from its curve value, so 27 frames must move it by
        // only 0.01 to 0.02, a slow fade.
        sky.sky.color = new Color(1, 1, 1, sky.skyCurve.Evaluate(now) > 0.5f ? 0 : 1);
        float before = sky.sky.color.a;
        Play("wait 0.9");
        Assert.InRange(Math.Abs(sky.sky.color.a - before), 0.01f, 0.02f);
        Assert.Contains("Canvas/Sky: <sky>", Screen());
    }

    [Fact]
    public void J18_TheSelfTestsPassInTheEditor() {
        // GAME_EDITOR=1 makes Application.isEditor true, and the self tests must then log that
        // they have finished.
        Environment.SetEnvironmentVariable("GAME_EDITOR", "1");
        StartGame();
        Play("quit");
        Assert.Contains("finished MathController tests.", File.ReadAllText(Path.Combine(folder, "log.txt")));
    }

    [Fact]
    public void J19_ExitSavesAndQuits() {
        StartGame();
        CloseAll();
        MainController.main.AddPoints(ScalableInt.Set(5u));
        Play("click MenuButton", "click Exit");
        Assert.True(File.Exists(Path.Combine(folder, "data1.uni")));
        Assert.True(File.Exists(Path.Combine(folder, "log.txt")));
    }

    [Fact]
    public void J20_VibrateShakesTheDevice() {
        StartGame();
        CloseAll();
        Assert.Contains("Device: vibrates", Play("click MenuButton", "click Vibrate"));
    }
}
