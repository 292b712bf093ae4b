/*
 * Drives the running game through its controllers to pin down saving, loading an older save file,
 * offline earnings, cloud regrowth, buying limits, the boost add, pop-up buttons and the speech
 * bubble. Each test calls StartGame first. A later StartGame in the same test reloads what was
 * saved in the test folder. Play takes scripted player actions as strings, so the pop-up and
 * bubble tests run through taps, clicks and waits the way a player would.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

/// <summary>
/// The rules that the jobs rest on, where they can break.
/// </summary>
public class RuleTests : GameTest {

    /// <summary>
    /// Wraps a small uint as a ScalableInt so the test values read as plain numbers.
    /// </summary>
    static ScalableInt Of(uint value) { return ScalableInt.Set(value); }

    [Fact]
    public void SaveNeverReplacesALargerTotalWithASmallerOne() {
        StartGame();
        MainController.main.AddPoints(Of(100u));
        DataController.main.Save();
        // Lowering the total directly makes the second Save offer a smaller total than the stored
        // one. The asserts show that it leaves no .nex file and that the reload still reports 100.
        MainController.main.totalCollectedPoints = Of(50u);
        DataController.main.Save();
        Assert.Empty(Directory.GetFiles(folder, "*.nex"));

        StartGame();
        Assert.Equal("100", MainController.main.totalCollectedPoints.GetString());
    }

    [Fact]
    public void AnOldFormatSaveInDataUniLoadsAsDataOneUni() {
        // Written straight into data.uni with BinaryFormatter in this older layout. Its dateTime
        // lies 9.6 seconds back, so loading also pays offline earnings.
        RepositoryController.SaveGame save = new RepositoryController.SaveGame {
            version = "0.31", dateTime = DateTime.Now.AddSeconds(-9.6), musicVolume = 0.3f,
            playerRBPoints = Of(700u), totalPoints = Of(900u), fairyFlossCount = 1, fairyFlossRespawnTime = 15,
            currentBoost = Of(0u), currentBoostLifespan = 0,
            playersAutoClickerLevel = new int[] { 2, 0, 0, 0, 0 },
            playersAutoClickerCosts = Enumerable.Repeat(Of(600u), 5).ToArray(),
            playersAutoClickerPriceIncrease = Enumerable.Repeat(Of(60u), 5).ToArray(),
            playersAutoClickerPriceIncreaseMultiply = Enumerable.Repeat(1.3m, 5).ToArray()
        };
        using (FileStream file = File.Create(Path.Combine(folder, "data.uni"))) {
            new BinaryFormatter().Serialize(file, save);
        }

        StartGame();
        Assert.False(File.Exists(Path.Combine(folder, "data.uni")));
        Assert.True(File.Exists(Path.Combine(folder, "data1.uni")));
        // The offline seconds since the saved time add 20 at the level-2 autoclicker's 2 per
        // second, so 900 becomes 920 and the 700 points become 720.
        Assert.Equal("920", MainController.main.totalCollectedPoints.GetString());
        Assert.Equal(2, UnicatController.main.autoClickers[0].getCurrentLevel());
        Assert.Equal("600", UnicatController.main.autoClickers[0].getPrice().GetString());
        Assert.Equal(1, UnicloudController.main.currentFairyFlossCount);
        Assert.Equal("720", Points());
        Assert.Equal(0.3f, MusicController.main.getVolume());
        Assert.False(MainController.main.IsFirstSession());
    }

    [Fact]
    public void OfflineEarningsAreCappedByTheOfflineStorage() {
        StartGame();
        CloseAll();
        UnicatController.main.autoClickers[0].SetData(2, Of(600u), Of(60u), 1.3m);
        // The storage of 60 caps offline seconds. 50 seconds earn 100, but 100 seconds earn only
        // 60 seconds' worth, 120, so the points reach 220.
        MainController.main.playerOfflineTimeStorage = 60;

        UnicatController.main.GenerateOfflineEarnings(DateTime.Now.AddSeconds(-50));
        Assert.Equal("100", Points());
        Assert.Single(ViewController.main.pendingInfos);
        CloseAll();

        UnicatController.main.GenerateOfflineEarnings(DateTime.Now.AddSeconds(-100));
        Assert.Equal("220", Points());
        Assert.Equal(2, ViewController.main.pendingInfos.Count);
        Assert.Equal("80 rainbows", ViewController.main.pendingInfos[1].infoEntries[3].infoText);
        CloseAll();

        // With false, the 10 seconds are still credited, 20 points, but no info pop-up is queued.
        UnicatController.main.GenerateOfflineEarnings(DateTime.Now.AddSeconds(-10), false);
        Assert.Equal("240", Points());
        Assert.Empty(ViewController.main.pendingInfos);

        // Level 300 on the sixth autoclicker over five days gives an earnings line grouped with
        // commas.
        UnicatController.main.autoClickers[5].SetData(300, Of(5000u), Of(500u), 1.3m);
        UnicatController.main.GenerateOfflineEarnings(DateTime.Now.AddDays(-5));
        Assert.Equal("64,791,863,880 rainbows", ViewController.main.pendingInfos[1].infoEntries[3].infoText);
    }

    [Fact]
    public void OfflineGrowFillsTheCloudOrCountsWholeRespawns() {
        StartGame();
        UnicloudController cloud = UnicloudController.main;
        cloud.currentFairyFlossCount = 1;
        // Starting from one floss, 40 seconds regrow two to reach 3, and the respawn timer reads
        // 20 afterwards.
        cloud.GenerateOfflineGrow(40);
        Assert.Equal(3, cloud.currentFairyFlossCount);
        Assert.Equal(20, cloud.currentFairyFlossRespawnTime);

        cloud.currentFairyFlossCount = 0;
        cloud.currentFairyFlossRespawnTime = 10;
        // With 10 seconds left, 25 seconds complete one respawn and leave 15 toward the next. That
        // leaves 5, which fits a 20-second period.
        cloud.GenerateOfflineGrow(25);
        Assert.Equal(1, cloud.currentFairyFlossCount);
        Assert.Equal(5, cloud.currentFairyFlossRespawnTime);
    }

    [Fact]
    public void BuyingStopsAtThePriceAndAtThePreviousAutoclickersLevel() {
        StartGame();
        UnicatController cat = UnicatController.main;
        MainController.main.AddPoints(Of(1100u));
        // With a buy multiplier of 10, buying repeats until the next price no longer fits: 1100
        // points end at level 2 with 50 left.
        cat.buyMultiplyer = 10;
        cat.UpgradeAutoClicker(0, false);
        Assert.Equal(2, cat.autoClickers[0].getCurrentLevel());
        Assert.Equal("50", Points());

        MainController.main.AddPoints(Of(100000u));
        cat.UpgradeAutoClicker(1, false);
        Assert.Equal(1, cat.autoClickers[1].getCurrentLevel());
        // The second autoclicker is affordable but fails the level check, so it stays at 1 with
        // either value of the second argument.
        Assert.False(cat.autoClickers[1].isAllowedToBuyOfLvl());
        Assert.True(cat.autoClickers[1].isAllowedToBuyOfPrice());
        cat.UpgradeAutoClicker(1, true);
        Assert.Equal(1, cat.autoClickers[1].getCurrentLevel());
    }

    [Fact]
    public void TheBoostAddGrowsAsTheBoostRunsLow() {
        StartGame();
        CloseAll();
        MainController.main.playerCurrentBoost = Of(1u);
        // Each lifespan is set and one frame is run so the cloud recomputes its add. Shorter
        // lifespans give a larger add: 20, 10, 5 and 2 seconds map to 1, 2, 3 and 5.
        int[] adds = new float[] { 20, 10, 5, 2 }.Select(lifespan => {
            MainController.main.playerBoostCurrentLifespan = lifespan;
            UnityEngine.PlayerLoop.Frame();
            return UnicloudController.main.currentBoostAdd;
        }).ToArray();
        Assert.Equal(new int[] { 1, 2, 3, 5 }, adds);
        // The drag adds the current add of 5 to the boost of 1, giving 6.
        Play("drag Unicloud Unicorn 0.1");
        Assert.Equal("6", MainController.main.playerCurrentBoost.GetString());
    }

    [Fact]
    public void PopUpsShowTheirButtonsInOrderOrOneAcceptButton() {
        StartGame();
        CloseAll();
        bool cancelled = false;
        ViewController.main.PushInterstitial(new Interstitial(new InfoEntry[] { new InfoEntry("choose") }, new InfoButton[] {
            new InfoButton("go", delegate { }),
            new InfoButton(delegate { cancelled = true; ViewController.main.AcceptInterstitial(); }, InfoButton.AcceptButton.Cancel) }));
        ViewController.main.PushInterstitial("plain");
        string screen = Screen();
        Assert.Contains("InterstitialButton(Clone)/Text: \"go\"", screen);
        Assert.Contains("InterstitialButton(Clone)/Cancel: <cancel>", screen);
        // The plain pop-up waits behind the first one and stays hidden until the first is
        // accepted.
        Assert.DoesNotContain("plain", screen);

        Play("click InterstitialButton(Clone) 1");
        Assert.True(cancelled);
        screen = Screen();
        Assert.Contains("Text: \"plain\\n\"", screen);
        // A pop-up without its own buttons gets exactly one button, showing the accept label
        // instead of text.
        Assert.Single(screen.Split('\n'), line => line.EndsWith("InterstitialButton(Clone): button"));
        Assert.Contains("InterstitialButton(Clone)/Accept: <accept>", screen);
        Assert.DoesNotContain("InterstitialButton(Clone)/Text", screen);

        Play("click InterstitialButton(Clone)");
        ViewController.main.AcceptInterstitial();
        Assert.DoesNotContain("Interstitial", Screen());
    }

    [Fact]
    public void TheSpeechBubbleGivesHalfAfterASlowReactionAndGoesHomeOnCancel() {
        StartGame();
        CloseAll();
        Play("wait 2.2");
        MainController.main.playerCurrentBoost = Of(6u);
        MainController.main.playerBoostCurrentLifespan = 0.05f;
        // The boost of 6 runs out after 0.05 seconds, and the tap 0.1 seconds in offers to halve
        // it. Taking the offer leaves 3.
        Play("wait 0.1", "tap Speechbubble");
        Assert.Contains("Text: \"Watch a short video and half", Screen());
        Play("click InterstitialButton(Clone) 0", "click InterstitialButton(Clone)");
        Assert.Equal("3", MainController.main.playerCurrentBoost.GetString());

        MainController.main.playerCurrentBoost = Of(8u);
        MainController.main.playerBoostCurrentLifespan = 0.05f;
        // Here the tap comes after a 0.5-second wait and the offer is cancelled. A second later
        // the bubble is gone and the boost is 0.
        Play("wait 0.5", "tap Speechbubble", "click InterstitialButton(Clone) 1", "wait 1");
        Assert.DoesNotContain("Speechbubble", Screen());
        Assert.Equal("0", MainController.main.playerCurrentBoost.GetString());
    }
}
