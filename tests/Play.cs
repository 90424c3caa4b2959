// A fresh game started through the example's host, its output captured. The scripts keep static
// state, so every test starts the game anew and tests run one at a time.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using com.beltelor.LORVARELGame;
using UnityEngine;
using Xunit;

public abstract class Play : IDisposable {
  static readonly string[] shippedConfig = LORVARELSettings.configUrls;
  readonly TextWriter console = Console.Out;
  readonly StringWriter output = new StringWriter();
  protected readonly string prefsFile = Path.GetTempFileName();

  protected Play() { Console.SetOut(output); }

  /// <summary>Starts the game on the given menu screen, with the config at configUrl if given.</summary>
  protected void start(int menuState = Menu.STATE_MAIN, string configUrl = null) {
    PlayerLoop.Reset();
    typeof(LORVARELGame).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    LORVARELSettings.configUrls = configUrl == null ? shippedConfig : new[] { configUrl };
    Menu.state = menuState;
    Host.SetUp(prefsFile);
  }

  /// <summary>Starts the game and waits until the ads have arrived.</summary>
  protected void startWithAds(int menuState = Menu.STATE_MAIN, string configUrl = null) {
    start(menuState, configUrl);
    for (var i = 0; i < 300 && !printed.Contains("Ads: midgame interstitials stopped"); i++) PlayerLoop.Frame();
    Assert.Contains("Ads: midgame interstitials stopped", printed);
  }

  /// <summary>Starts scene Level straight away, as the level screen's Play button does.</summary>
  protected GameObject drive() {
    start(Menu.STATE_LEVEL);
    run("click 1190 630", "frames 2");
    return PlayerLoop.objects.First(o => o && o.GetComponent<Drive>() != null);
  }

  protected void run(params string[] commands) { foreach (var c in commands) Host.Run(c); }
  protected string printed { get { return output.ToString(); } }
  protected bool drawn(string content) { return PlayerLoop.screen.Any(l => l.Contains("\"" + content + "\"")); }
  protected int count(string name) { return PlayerLoop.objects.Count(o => o && o.name == name); }

  public void Dispose() {
    Console.SetOut(console);
    LORVARELSettings.configUrls = shippedConfig;
  }
}
