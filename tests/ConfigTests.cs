// Config tests: apply, geocode and the reading rules, through LORVARELConfig itself.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test resets PlayerLoop, and several rewrite the same test-config.json in the output
/// directory, which is why the assembly turns off parallel test runs.
/// </summary>
public class ConfigTests {
  /// <summary>
  /// Builds an absolute file URI for a file in the output directory, so a local JSON file can be
  /// passed wherever a config URL is expected.
  /// </summary>
  static string url(string name) { return new Uri(Path.Combine(AppContext.BaseDirectory, name)).AbsoluteUri; }

  // The shipped config with each (dotted path, JSON or null to remove) pair applied, as a file URL.
  internal static string write(params string[] edits) {
    // The shipped config is parsed afresh on every call, so edits from an earlier call never carry
    // over.
    var j = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "config.json")));
    // The geocoding timeout edit goes first, so a caller's own edit of the same key is applied
    // later and wins.
    edits = new[] { "geocoding.timeout-s", "0.1" }.Concat(edits).ToArray();
    // Edits come in pairs of path and value; an odd count makes edits[i + 1] throw.
    for (var i = 0; i < edits.Length; i += 2) {
      var keys = edits[i].Split('.');
      // Walks every key but the last, so "ads.banner.type" reaches j["ads"]["banner"] and then
      // sets "type"; each of those intermediate keys must already hold an object.
      var o = keys.SkipLast(1).Aggregate(j, (n, k) => n[k]).AsObject();
      // A null value removes the key; any other value is parsed as JSON, so a string must carry
      // its own quotes, as in "\"top\"".
      if (edits[i + 1] == null) o.Remove(keys[^1]); else o[keys[^1]] = JsonNode.Parse(edits[i + 1]);
    }
    File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "test-config.json"), j.ToJsonString());
    return url("test-config.json");
  }

  // Runs frames until f completes; gives its exception, or null when it succeeded.
  static Exception run<A>(Future<A> f) {
    Exception e = null;
    var done = false;
    f.onSuccess(_ => done = true);
    f.onFailure(x => { e = x; done = true; });
    // The frames drive coroutines and pending fetches; Frame paces each one to 1/60 s, so 600
    // frames cap the wait at about ten seconds.
    for (var i = 0; !done && i < 600; i++) PlayerLoop.Frame();
    Assert.True(done);
    return e;
  }

  /// <summary>
  /// Reset drops the objects, coroutines and cached PlayerPrefs left by an earlier test.
  /// </summary>
  static Future<LORVARELConfig> apply(params string[] urls) {
    PlayerLoop.Reset();
    return LORVARELConfig.apply(new GoogleAnalytics.Client(), urls);
  }

  static LORVARELConfig load(params string[] edits) {
    var f = apply(write(edits));
    // The value is read through onSuccess only after run has seen the future succeed.
    Assert.Null(run(f));
    LORVARELConfig c = null;
    f.onSuccess(x => c = x);
    return c;
  }

  static string printed(Action a) {
    var old = Console.Out;
    var o = new StringWriter();
    Console.SetOut(o);
    // The finally restores the console even when the action throws, so a failing assert still
    // leaves later output visible.
    try { a(); } finally { Console.SetOut(old); }
    return o.ToString();
  }

  [Fact]
  public void applyTakesFirstAnsweringUrlAndCountryFallback() {
    // The ads section goes under the top-level key country---; the asserts below expect its banner
    // while geocoding reports expired.
    var good = write("country---", "{\"ads\": {\"banner\": {\"type\": \"top\"}}}");
    LORVARELConfig c = null;
    var output = printed(() => {
      // The first URL names no existing file, so the config is expected to come from the second.
      var f = apply(url("missing.json"), good);
      Assert.Null(run(f));
      f.onSuccess(x => c = x);
    });
    Assert.Equal(LORVARELConfig.Banner.Type.Top, c.banner.getOrElse(() => null).type);
    Assert.Contains("Analytics: fetches / config / " + good, output);
    Assert.Contains("Analytics: errors / geocoding / expired", output);
  }

  [Fact]
  public void applyFailsWhenNoUrlServes() {
    // Neither file exists, so the future must fail and the config error must be reported.
    var output = printed(() => Assert.NotNull(run(apply(url("missing.json"), url("missing2.json")))));
    Assert.Contains("Analytics: errors / config / ", output);
  }

  [Theory]
  [InlineData("1,\"US\",x", "us")]
  [InlineData("1", "??")]
  [InlineData(null, "GeocodingExpiredException")]
  public void geocode(string answer, string expected) {
    PlayerLoop.Reset();
    // The listener is disposed at the end of each case; all cases share one port, which works only
    // because tests run one at a time.
    using var server = new HttpListener();
    server.Prefixes.Add("http://127.0.0.1:38517/");
    server.Start();
    // Answers every request: one left over from an earlier case may arrive first.
    if (answer != null) Task.Run(async () => {
      while (true) {
        var r = (await server.GetContextAsync()).Response;
        r.OutputStream.Write(Encoding.UTF8.GetBytes(answer));
        r.Close();
      }
    });
    // With no server answer, the 0.2 s timeout makes the expired case end quickly; the answering
    // cases get 5 s.
    var f = LORVARELConfig.geocode("http://127.0.0.1:38517/csv", answer == null ? 0.2f : 5);
    var e = run(f);
    // One string holds either the geocoded value, "" when it is empty, or the exception's type
    // name.
    Assert.Equal(expected, e == null ? f.value.getOrElse("") : e.GetType().Name);
  }

  [Theory]
  [InlineData("ads.admob.banner-id", null, "banner-id")]
  [InlineData("ads.banner.type", "\"top\"", "type: Top")]
  [InlineData("ads.banner.type", "\"bottom\"", "type: Bottom")]
  [InlineData("ads.banner.type", "\"left\"", "Unknown banner type")]
  [InlineData("ads.enabled-when.value", "\"never\"", "adsEnabledWhen: Never")]
  [InlineData("ads.enabled-when.value", "\"always\"", "adsEnabledWhen: Always")]
  [InlineData("ads.enabled-when.value", "\"unlicensed\"", "adsEnabledWhen: Unlicensed[")]
  [InlineData("ads.enabled-when.value", "\"sometimes\"", "Unknown 'ads enabled when': 'sometimes'")]
  [InlineData("ads.enabled-when.unlicensed.android-public-key", null, "android-public-key")]
  [InlineData("ads.revmob.banner-rects.bottom.left", null, "left-a")]
  public void readingRules(string key, string json, string expected) {
    // Each case changes or removes one key. It then expects the text either in the loaded config's
    // ToString or in the failure message.
    var f = apply(write(key, json));
    var e = run(f);
    Assert.Contains(expected, e == null ? f.value.ToString() : e.Message);
  }

  [Fact]
  public void optionalSectionsMayBeAbsent() {
    var c = load("ads.interstitials", null, "ads.incentivized", null, "ads.banner", null);
    Assert.True(c.interstitials.isEmpty && c.incentivized.isEmpty && c.banner.isEmpty);
    var called = false;
    // With the sections removed, each check returns false without calling its callback.
    Assert.False(c.adNetBannersEnabled(_ => called = true));
    Assert.False(c.adNetInterstitialsEnabled(_ => called = true));
    Assert.False(c.adNetIncentivizedEnabled(_ => called = true));
    Assert.False(called);
  }

  [Fact]
  public void revMobRectsInPercentOrAbsolute() {
    Screen.width = 1000;
    Screen.height = 500;
    var c = load("ads.revmob.banner-rects.top", "{\"left\": 10, \"left-a\": 999, \"top-a\": 40, \"width\": 50, \"height\": 20}");
    // Worked through: left 10 on a width of 1000 gives x 100 even though left-a is 999, top-a 40
    // gives y 40, width 50 gives 500 and height 20 on a height of 500 gives 100.
    Assert.Equal(new Rect(100, 40, 500, 100), c.revmob.topBannerRect);
  }

  [Fact]
  public void links() {
    var c = load("links.twitter", "\"t\"", "links.facebook", null);
    Assert.Equal("Some(t)", c.links.twitter.ToString());
    // The indexer by name must give the same result as the property.
    Assert.Equal("Some(t)", c.links["twitter"].ToString());
    Assert.True(c.links.facebook.isEmpty && c.links["nope"].isEmpty);
  }
}
