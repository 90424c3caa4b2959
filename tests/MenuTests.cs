// Menu and ads tests, through Menu in the scene that the example builds.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Play {
  const string red = "RGBA(1.000, 0.000, 0.000, 1.000)";

  bool drawnIn(string text, string color) { return PlayerLoop.screen.Any(l => l.StartsWith("label \"" + text + "\"") && l.EndsWith(color)); }

  [Fact]
  public void mainScreenShowsItsArtAndOpensTheStoreLinks() {
    start();
    run("frames 1");
    Assert.True(drawn("Start window") && drawn("no ads") && drawn("rate button") && drawn("more games_button"));
    // The three buttons at x 1180 each open one of the three store URLs below.
    run("click 1180 160", "click 1180 310", "click 1180 440");
    Assert.Contains("Open URL: http://play.google.com/store/apps/details?id=com.example.gamepro\n", printed);
    Assert.Contains("Open URL: http://play.google.com/store/apps/details?id=com.example.game\n", printed);
    Assert.Contains("Open URL: https://play.google.com/store/apps/developer?id=Example+Studio\n", printed);
  }

  [Fact]
  public void playOpensTheCarChoiceAndBackReturns() {
    start();
    run("click 640 280", "frames 1");
    Assert.Equal(Menu.STATE_CAR, Menu.state);
    Assert.True(drawn("Choose car window"));
    run("click 90 120");
    Assert.Equal(Menu.STATE_MAIN, Menu.state);
  }

  [Fact]
  public void quitPromptGoesBackOnNoAndQuitsOnYes() {
    start();
    run("click 640 430");
    Assert.Equal(Menu.STATE_QUIT, Menu.state);
    // Without ads loaded, opening the quit prompt must print no exception.
    Assert.DoesNotContain("Exception", printed);
    startWithAds();
    run("click 640 430", "frames 1");
    Assert.Equal(Menu.STATE_QUIT, Menu.state);
    Assert.True(drawn("popup_yes_no"));
    Assert.Contains("Ads: quit interstitial on AdMob", printed);
    // No at (380, 540) goes back; Yes at (900, 540) quits, which clears PlayerLoop.running.
    run("click 380 540");
    Assert.Equal(Menu.STATE_MAIN, Menu.state);
    run("click 640 430", "click 900 540");
    Assert.False(PlayerLoop.running);
  }

  [Fact]
  public void eachCarIsHandedToDriveAndOpensTheLevelScreen() {
    start(Menu.STATE_CAR);
    // Button positions for cars 1 to 4, in order.
    var buttons = new[] { "400 260", "800 260", "400 480", "800 480" };
    for (var car = 1; car <= 4; car++) {
      run("click " + buttons[car - 1]);
      Assert.Equal(car, Drive.car);
      Assert.Equal(Menu.STATE_LEVEL, Menu.state);
      Assert.Contains("Analytics: Action / Picked car / Car nr. " + car + " / " + car, printed);
      run("click 90 120");
      Assert.Equal(Menu.STATE_CAR, Menu.state);
    }
  }

  [Fact]
  public void levelScreenShowsCoinsLevelAndUnaffordableCostsInRed() {
    start(Menu.STATE_LEVEL);
    Menu.totalCoins = 9;
    run("frames 1");
    Assert.True(drawn("Choose level window") && drawn("9") && drawn("1"));
    // With 9 coins all three upgrade costs of 10 are unaffordable and drawn in red.
    Assert.Equal(3, PlayerLoop.screen.Count(l => l.StartsWith("label \"10\"") && l.EndsWith(red)));
  }

  [Fact]
  public void upgradesTakeTheirCostRaiseTheLevelAndAreRefusedWhenShort() {
    start(Menu.STATE_LEVEL);
    Menu.totalCoins = 78;
    run("click 250 330", "click 250 330", "click 640 330", "click 1030 330");
    // The four upgrades together spend exactly the 78 coins: jump twice, then acceleration and max
    // speed once each.
    Assert.Equal(new[] { 0, 3, 2, 2 }, new[] { Menu.totalCoins, Menu.jumpLevel, Menu.accLevel, Menu.maxSpeedLevel });
    Assert.Contains("Upgraded / Jump / 1", printed);
    Assert.Contains("Upgraded / Accelerometer / 2", printed);
    Assert.Contains("Upgraded / MaxSpeed / 3", printed);
    run("click 250 330");
    Assert.Equal(3, Menu.jumpLevel);
    // A fifth click with no coins leaves jump level 3, and the next costs, 87 and 48, show in red.
    Assert.True(drawnIn("87", red) && drawnIn("48", red));
  }

  [Fact]
  public void progressIsKeptInPlayerPrefsAcrossRuns() {
    start(Menu.STATE_LEVEL);
    Menu.totalCoins = 15;
    run("click 250 330");
    // Quit saves PlayerPrefs to this test's temp file. Reset then drops the cached prefs, so the
    // second start reads them back from that file.
    Application.Quit();
    start(Menu.STATE_LEVEL);
    // 15 coins less the jump cost of 10 leaves 5.
    Assert.Equal(new[] { 5, 2 }, new[] { Menu.totalCoins, Menu.jumpLevel });
    Assert.Contains("jumpLevel=2", File.ReadAllText(prefsFile));
  }

  [Fact]
  public void winAndLoseScreensShowTimeAndPointsAndLeadOn() {
    Drive.levelTime = 12.37f;
    Drive.levelPoints = 5;
    start(Menu.STATE_WIN);
    run("frames 1");
    // 12.37 is shown as 12.3, so the time is cut to one decimal, not rounded.
    Assert.True(drawn("end_you_win_window") && drawn("12.3 seconds") && drawn("5"));
    run("click 640 500");
    Assert.Equal(Menu.STATE_LEVEL, Menu.state);
    start(Menu.STATE_LOSE);
    run("frames 1");
    Assert.True(drawn("end_level_failed_window") && drawn("12.3 seconds"));
    run("click 90 120");
    Assert.Equal(Menu.STATE_LEVEL, Menu.state);
    Menu.state = Menu.STATE_LOSE;
    // Set straight to the lose screen, the button at (640, 500) loads scene Level at the end of
    // the frame.
    run("click 640 500", "frames 1");
    Assert.Contains("Scene: Level", printed);
  }

  [Fact]
  public void escapeStepsBackOneScreen() {
    start();
    run("key Escape");
    Assert.Equal(Menu.STATE_QUIT, Menu.state);
    Assert.DoesNotContain("Exception", printed);
    startWithAds(Menu.STATE_WIN);
    run("key Escape");
    Assert.Equal(Menu.STATE_LEVEL, Menu.state);
    run("key Escape");
    Assert.Equal(Menu.STATE_CAR, Menu.state);
    run("key Escape");
    Assert.Equal(Menu.STATE_MAIN, Menu.state);
    run("key Escape");
    Assert.Equal(Menu.STATE_QUIT, Menu.state);
    // Only output after the first "midgame interstitials stopped" counts, so the quit interstitial
    // must be one shown after the ads arrived.
    Assert.Contains("Ads: quit interstitial on AdMob\n", printed.Split("midgame interstitials stopped")[1]);
    run("key Escape");
    Assert.Equal(Menu.STATE_MAIN, Menu.state);
  }

  [Theory]
  [InlineData(Menu.STATE_MAIN, "Ads: start interstitial on AdMob")]
  [InlineData(Menu.STATE_WIN, "Ads: interstitial on AdMob")]
  public void arrivingAdsShowTheScreensInterstitialAndTheBanner(int state, string interstitial) {
    startWithAds(state);
    // The screen's interstitial, the banner and the stop of midgame interstitials must be printed
    // in this order, on consecutive lines.
    Assert.Contains(interstitial + "\nAds: banner Bottom on AdMob\nAds: midgame interstitials stopped", printed);
  }

  [Fact]
  public void bannerIsHiddenWhenTheConfigSaysSo() {
    startWithAds(configUrl: ConfigTests.write("game.show-banner-in-menu", "false"));
    Assert.Contains("Ads: banner hidden", printed);
  }

  [Fact]
  public void noAdShowsWhenAdsAreNeverEnabled() {
    // The config is set so ads are never enabled; neither the start interstitial nor the banner
    // may show.
    startWithAds(configUrl: ConfigTests.write("ads.enabled-when", "{\"value\": \"never\"}"));
    Assert.Contains("Ads: no start interstitial\nAds: no banner", printed);
  }
}
