/*
 * Builds the game's runtime configuration: it fetches a remote config document, detects the
 * player's country by geocoding, and wraps the document in a variable-substituting config from
 * which ad-network settings, ad-slot rules, links and the ads-enabled policy are read. `apply` is
 * the entry point. It returns a Future that first races the config URLs. Then, using a timeout
 * read from that config, it races the geocoding URLs. Finally it calls the private constructor
 * with a VariableConfig built from platform, country, app version and config version. The
 * constructor eagerly parses every section, so malformed or unknown values fail the returned
 * Future rather than later lookups.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;

public partial class LORVARELConfig {
  /// <summary>
  /// Exposed to the config as the "cfg-ver" variable, giving the value "cfgv-3".
  /// </summary>
  private const string version = "3";
  /// <summary>
  /// Country code used when every geocoding attempt fails, so the "country" variable becomes
  /// "country---".
  /// </summary>
  private const string errorCountryCode = "--";

  #region geocoding

  /// <summary>
  /// Three endpoints that differ only in a 1-based numeric prefix (idx + 1); `apply` queries all of
  /// them at once and keeps the first success.
  /// </summary>
  private static readonly string[] geocodingUrls = F.arrayFill(3, idx => "http://" + (idx + 1) + ".geo.beltelor.example/csv");

  /// <summary>
  /// Failure raised by the timer in `geocode`; it carries the URL as its message.
  /// </summary>
  private class GeocodingExpiredException : Exception {
    public GeocodingExpiredException(string url) : base(url) {}
  }

  /// <summary>
  /// Resolves to a lowercased country code, or fails with GeocodingExpiredException when the
  /// request is still pending after geocodingTimeout seconds.
  /// </summary>
  public static Future<string> geocode(string geocodingUrl, float geocodingTimeout) {
    var geocodeF = ASync.www(() => new WWW(geocodingUrl)).map(www => {
      // The response is treated as comma-separated text and only the second field is used; for
      // example `x,"AB",y` yields "ab" once quotes are stripped and the text lowercased.
      var raw = www.text.Split(',');
      // If the response has fewer than two fields, the result is "??" rather than a failure, so
      // `apply` still treats it as a successful geocode.
      return raw.get(1).map(_ => _.Replace("\"", string.Empty).ToLower()).getOrElse("??");
    });

    // Our service sometimes does not react for very long time.
    var timeoutF = new FutureImpl<string>();
    // The timer only fails timeoutF when geocodeF has no value yet; if the request already
    // finished, timeoutF stays incomplete forever and is simply ignored by firstOf.
    ASync.WithDelay(
      geocodingTimeout,
      () => { if (geocodeF.value.isEmpty) {
        Log.warn("Geocoding expired after " + geocodingTimeout + "s to " + geocodingUrl);
        timeoutF.completeError(new GeocodingExpiredException(geocodingUrl));
      } }
    );

    // Completes with whichever Future finishes first, so a slow request is cut off at the timeout
    // while a fast one is never delayed.
    return Future.firstOf(geocodeF, timeoutF);
  }
  #endregion

  #region configuration
  /// <summary>
  /// Each ad-network field is built from the sub-config at "ads." plus that network's name from
  /// AdNetworkNames.map.
  /// </summary>
  public readonly Admob admob;
  public readonly AdBuddiz adBuddiz;
  public readonly Applifier applifier;
  public readonly AppLovin appLovin;
  public readonly Chartboost chartboost;
  public readonly RevMob revmob;
  public readonly Vungle vungle;
  public readonly AdColony adColony;
  public readonly InMobi inMobi;
  /// <summary>
  /// The three ad-slot settings are Options: their sections are read with optSubConfig, so a
  /// missing section leaves them empty and the matching adNet*Enabled method returns false.
  /// </summary>
  public readonly Option<Interstitials> interstitials;
  public readonly Option<Incentivized> incentivized;
  public readonly Option<Banner> banner;
  public readonly Links links;
  /// <summary>
  /// The VariableConfig this object was parsed from, kept so callers can read keys this class does
  /// not model.
  /// </summary>
  public readonly IConfig underlying;
  public readonly IAdsEnabledWhen adsEnabledWhen;

  /// <summary>
  /// Private so that instances come only from `apply`, after the country and version variables are
  /// in place.
  /// </summary>
  private LORVARELConfig(IConfig config) {
    underlying = config;
    admob = config.getSubConfig("ads." + AdNetworkNames.map[AdNetwork.AdMob])
                  .mapVal(cfg => new Admob(
                    cfg.getString("publisher-id"), 
                    cfg.getString("interstitial-id"), cfg.getString("banner-id")
                  ));
    adBuddiz = config.getSubConfig("ads." + AdNetworkNames.map[AdNetwork.AdBuddiz])
                     .mapVal(cfg => new AdBuddiz(
                       cfg.getString("publisher-key")
                     ));
    applifier = config.getSubConfig("ads." + AdNetworkNames.map[AdNetwork.Applifier])
                      .mapVal(cfg => new Applifier(
                        cfg.getString("game-id"), cfg.getString("zone-id"),
                        cfg.getString("inc-zone-id"), cfg.getString("inc-reward-key")
                      ));
  	appLovin = config.getSubConfig("ads." + AdNetworkNames.map[AdNetwork.AppLovin])
									 .mapVal(cfg => new AppLovin(cfg.getString("sdk-key")));
    chartboost = config.getSubConfig("ads." + AdNetworkNames.map[AdNetwork.Chartboost])
                       .mapVal(cfg => new Chartboost(
                         cfg.getString("app-id"), cfg.getString("app-signature")
                       ));
    revmob = config.getSubConfig("ads." + AdNetworkNames.map[AdNetwork.RevMob])
                   .mapVal(cfg => {
                     // The banner rectangles are read through `rect`, so each edge can be given
                     // either as a percentage or as an absolute value.
                     var banners = cfg.getSubConfig("banner-rects");
                     return new RevMob(
                       cfg.getString("app-id"),
                       rect(banners.getSubConfig("top")),
                       rect(banners.getSubConfig("bottom"))
                     );
                   });
    vungle = config.getSubConfig("ads." + AdNetworkNames.map[AdNetwork.Vungle])
                   .mapVal(cfg => new Vungle(
                     cfg.getString("app-id"), cfg.getBool("display-close-button")
                   ));
    adColony = config.getSubConfig("ads." + AdNetworkNames.map[AdNetwork.AdColony])
                     .mapVal(cfg => new AdColony(
                       cfg.getString("app-id"),
                       cfg.getString("zone-id")
                     ));
    inMobi = config.getSubConfig("ads." + AdNetworkNames.map[AdNetwork.InMobi])
                   .mapVal(cfg => new InMobi(
                     cfg.getString("app-id"), cfg.optString("banner-app-id"),
                     cfg.getInt("banner-refresh-interval")
                   ));
    // At-start and at-quit delays and the manual and mid-game blocks are optional; the refresh
    // period, global delay, global cooldown and "services" are read with get* accessors.
    interstitials = config.optSubConfig("ads.interstitials").map(cfg => new Interstitials(
      cfg.optFloat("at-start"), cfg.optFloat("at-quit"),
      cfg.optSubConfig("manual").map(mCfg => new Interstitials.Manual(
        mCfg.getInt("delay"), mCfg.getInt("cooldown")
      )),
      cfg.optSubConfig("mid-game").map(mgCfg => new Interstitials.Midgame(
        mgCfg.getInt("period-s"), mgCfg.getInt("max-period-s"), mgCfg.getFloat("counter-multiplier")
      )),
      cfg.getInt("refresh-period"),
      cfg.getInt("global-delay"), cfg.getInt("global-cooldown"),
      AdNetworkEmitter.apply(cfg.getSubConfig("services"))
    ));
    incentivized = config.optSubConfig("ads.incentivized").map(cfg => new Incentivized(
      AdNetworkEmitter.apply(cfg.getSubConfig("services"))
    ));
    banner = config.optSubConfig("ads.banner").map(cfg => new Banner(
      cfg.getString("type").mapVal(v => {
        switch (v) {
          case "top": return Banner.Type.Top;
          case "bottom": return Banner.Type.Bottom;
          default: throw new Exception(string.Format("Unknown banner type: '{0}'", v));
        }
      }), AdNetworkEmitter.apply(cfg.getSubConfig("services"))
    ));
    // Selects the ads policy from the string at "value"; "unlicensed" also needs a public key and
    // a license-check timeout under the same sub-config.
    adsEnabledWhen = config.getSubConfig("ads.enabled-when").mapVal<IConfig, IAdsEnabledWhen>(cfg => {
      var value = cfg.getString("value");
      switch (value) {
        case "never": return new AdsEnabledWhen.Never();
        case "always": return new AdsEnabledWhen.Always();
        case "unlicensed": return new AdsEnabledWhen.Unlicensed(
          cfg.getString("unlicensed.android-public-key"),
          cfg.getFloat("unlicensed.license-check-timeout-s")
        );
        // An unknown policy string throws, so a typo in the remote config fails the whole `apply`
        // Future.
        default: throw new Exception(string.Format("Unknown 'ads enabled when': '{0}'", value));
      }
    });
    // Links wraps the sub-config lazily; its entries are looked up on each access rather than
    // copied here.
    links = new Links(config.getSubConfig("links"));
  }

  public class Admob {
    public readonly string publisherId, interstitialId, bannerId;

    public Admob(string publisherId, string interstitialId, string bannerId) {
      this.publisherId = publisherId; this.interstitialId = interstitialId; this.bannerId = bannerId;
    }

    public override string ToString() {
      return string.Format("AdMob[publisherId: {0}, interstitialId: {1}, bannerId: {2}]", publisherId, interstitialId, bannerId);
    }
  }

  public class AdBuddiz {
    public readonly string publisherKey;

    public AdBuddiz(string publisherKey) {
      this.publisherKey = publisherKey;
    }

    public override string ToString() {
      return string.Format("AdBuddiz[publisherKey: {0}]", publisherKey);
    }
  }

  public class Applifier {
    public readonly string gameId, zoneId, incZoneId, incRewardKey;

    public Applifier(string gameId, string zoneId, string incZoneId, string incRewardKey) {
      this.incRewardKey = incRewardKey; this.incZoneId = incZoneId; this.zoneId = zoneId; this.gameId = gameId;
    }

    public override string ToString() {
      return string.Format(
        "Applifier[gameId: {0}, zoneId: {1}, incZoneId: {2}, incRewardKey: {3}]",
        gameId, zoneId, incZoneId, incRewardKey
      );
    }
  }

  public class AppLovin {
  	public readonly string sdkKey;

  	public AppLovin(string sdkKey) {
  		this.sdkKey = sdkKey;
  	}
  }

  public class Chartboost {
    public readonly string appId, appSignature;

    public Chartboost(string appId, string appSignature) {
      this.appId = appId; this.appSignature = appSignature;
    }

    public override string ToString() {
      return string.Format("Chartboost[appId: {0}, appSignature: {1}]", appId, appSignature);
    }
  }

  public class RevMob {
    public readonly string appId;
    /// <summary>
    /// Rectangles already resolved to absolute screen units by `rect` when the config was built.
    /// </summary>
    public readonly Rect topBannerRect, bottomBannerRect;

    public RevMob(string appId, Rect topBannerRect, Rect bottomBannerRect) {
      this.appId = appId;
      this.topBannerRect = topBannerRect;
      this.bottomBannerRect = bottomBannerRect;
    }

    public override string ToString() {
      return string.Format(
        "RevMob[appId: {0}, topBannerRect: {1}, bottomBannerRect: {2}]",
        appId, topBannerRect, bottomBannerRect
      );
    }
  }

  public class Vungle {
    public readonly string appId;
    public readonly bool displayCloseButton;

    public Vungle(string appId, bool displayCloseButton) {
      this.appId = appId;
      this.displayCloseButton = displayCloseButton;
    }

    public override string ToString() {
      return string.Format("Vungle[appId: {0}, displayCloseButton: {1}]", appId, displayCloseButton);
    }
  }

  public class AdColony {
    public readonly string appId, zoneId;

    public AdColony(string appId, string zoneId) {
      this.appId = appId;
      this.zoneId = zoneId;
    }

    public override string ToString() {
      return string.Format("AdColony[appId: {0}, zoneId: {1}]", appId, zoneId);
    }
  }

  public class InMobi {
    public readonly string appId;
    public readonly Option<string> bannerAppId;
    /// <summary>
    /// Read with getInt; unlike bannerAppId, it is not optional.
    /// </summary>
    public readonly int bannerRefreshInterval;

    public InMobi(string appId, Option<string> bannerAppId, int bannerRefreshInterval) {
      this.appId = appId;
      this.bannerAppId = bannerAppId;
      this.bannerRefreshInterval = bannerRefreshInterval;
    }

    public override string ToString() {
      return string.Format("InMobi[appId: {0}, bannerAppId: {1}, bannerRefreshInterval: {2}]", appId, bannerAppId, bannerRefreshInterval);
    }
  }

  /// <summary>
  /// Settings for full-screen ads: optional start and quit delays, optional manual and mid-game
  /// pacing, timing integers, and the emitter of networks allowed to serve them.
  /// </summary>
  public class Interstitials {
    public readonly Option<float> startDelay, quitDelay;
    public readonly Option<Manual> manual;
    public readonly Option<Midgame> midgame;
    public readonly int refreshPeriod, globalDelay, globalCooldown;
    public readonly AdNetworkEmitter adNetworks;

    /// <summary>
    /// Mid-game pacing values: a base period and a maximum period in seconds, plus a float
    /// multiplier.
    /// </summary>
    public class Midgame {
      public readonly int periodS, maxPeriodS;
      public readonly float counterMultiplier;

      public Midgame(int periodS, int maxPeriodS, float counterMultiplier) {
        this.periodS = periodS;
        this.maxPeriodS = maxPeriodS;
        this.counterMultiplier = counterMultiplier;
      }

      public override string ToString() {
        return string.Format(
          "Midgame[periodS: {0}, maxPeriodS: {1}, counterMultiplier: {2}]",
          periodS, maxPeriodS, counterMultiplier
        );
      }
    }

    /// <summary>
    /// Delay and cooldown values for manual interstitials, both read from the config as integers.
    /// </summary>
    public class Manual {
      public readonly int delay, cooldown;

      public Manual(int delay, int cooldown) {
        this.delay = delay; this.cooldown = cooldown;
      }

      public override string ToString() {
        return string.Format("Manual[delay: {0}, cooldown: {1}]", delay, cooldown);
      }
    }

    public Interstitials(
      Option<float> startDelay, Option<float> quitDelay,
      Option<Manual> manual, Option<Midgame> midgame,
      int refreshPeriod, int globalDelay, int globalCooldown,
      AdNetworkEmitter adNetworks
    ) {
      this.startDelay = startDelay; this.quitDelay = quitDelay;
      this.manual = manual; this.midgame = midgame;
      this.refreshPeriod = refreshPeriod; this.globalDelay = globalDelay; this.globalCooldown = globalCooldown;
      this.adNetworks = adNetworks;
    }

    public override string ToString() {
      return string.Format(
        "Interstitials[" +
        "startDelay: {0}, quitDelay: {1}, manual: {2}, midgame: {3}, " +
        "refreshPeriod: {4}, globalDelay: {5}, globalCooldown: {6}, adNetworks: {7}]",
        startDelay, quitDelay, manual, midgame, refreshPeriod, globalDelay, globalCooldown, adNetworks
      );
    }
  }

  public class Incentivized {
    public readonly AdNetworkEmitter adNetworks;

    public Incentivized(AdNetworkEmitter adNetworks) {
      this.adNetworks = adNetworks;
    }

    public override string ToString() {
      return string.Format("Incentivized[adNetworks: {0}]", adNetworks);
    }
  }

  /// <summary>
  /// A single banner position plus the emitter of networks allowed to serve it.
  /// </summary>
  public class Banner {
    public readonly Type type;
    public readonly AdNetworkEmitter adNetworks;

    public Banner(Type type, AdNetworkEmitter adNetworks) {
      this.type = type; this.adNetworks = adNetworks;
    }

    public override string ToString() {
      return string.Format("Banner[type: {0}, adNetworks: {1}]", type, adNetworks);
    }

    public enum Type { Top, Bottom }
  }

  /// <summary>
  /// Named accessors for optional link strings; a key missing from the links sub-config yields an
  /// empty Option, not an error.
  /// </summary>
  public class Links {
    private readonly IConfig links;
    
    public Links(IConfig links) {
      this.links = links;
    }

    public Option<string> googlePlus { get { return this["g+"]; } }
    public Option<string> twitter { get { return this["twitter"]; } }
    public Option<string> facebook { get { return this["facebook"]; } }
    public Option<string> moreGames { get { return this["more-games"]; } }
    public Option<string> rate { get { return this["rate"]; } }
    public Option<string> noAds { get { return this["no-ads"]; } }

    /// <summary>
    /// The general lookup that every named property uses; it also lets callers read keys without a
    /// dedicated property.
    /// </summary>
    public Option<string> this[string key] { get { return links.optString(key); } }

    public override string ToString() {
      return string.Format("Links({0})", links);
    }
  }

  /// <summary>
  /// The possible ads policies chosen by the "value" string in the constructor; each nested class
  /// is a marker implementing IAdsEnabledWhen.
  /// </summary>
  public static class AdsEnabledWhen {
    /// <summary>
    /// Carries the public key and the timeout, in seconds, for the license check.
    /// </summary>
    public class Unlicensed : IAdsEnabledWhen {
      public readonly string androidPublicKey;
      public readonly float timeoutS;

      public Unlicensed(string androidPublicKey, float timeoutS) {
        this.androidPublicKey = androidPublicKey;
        this.timeoutS = timeoutS;
      }

      public override string ToString() {
        return string.Format("Unlicensed[androidPublicKey: {0}, timeoutS: {1}]", androidPublicKey, timeoutS);
      }
    }

    public class Never : IAdsEnabledWhen {
      public Never() {}
      public override string ToString() {
        return "Never";
      }
    }

    public class Always : IAdsEnabledWhen {
      public Always() {}
      public override string ToString() {
        return "Always";
      }
    }
  }

  /// <summary>
  /// Prefers a percentage key converted by percentToAbsolute, and falls back to the absolute key
  /// with an "-a" suffix; for example, if "left" is absent, the value of "left-a" is used
  /// unchanged.
  /// </summary>
  private static float rectParam(IConfig cfg, string name, Fn<float, float> percentToAbsolute) {
    return cfg.optFloat(name).map(percentToAbsolute).getOrElse(() => cfg.getFloat(name + "-a"));
  }

  /// <summary>
  /// Horizontal values (left, width) go through the width conversion and vertical ones (top,
  /// height) through the height conversion, so percentages scale against the matching screen
  /// dimension.
  /// </summary>
  private static Rect rect(IConfig cfg) {
    return new Rect(
      rectParam(cfg, "left", ScreenUtils.pWidthToAbs), rectParam(cfg, "top", ScreenUtils.pHeightToAbs),
      rectParam(cfg, "width", ScreenUtils.pWidthToAbs), rectParam(cfg, "height", ScreenUtils.pHeightToAbs)
    );
  }

  /// <summary>
  /// Reads x or, failing that, width, and y or, failing that, height, so either naming style is
  /// accepted for each axis.
  /// </summary>
  private static Vector2 readVector2(Config cfg) {
    return new Vector2(cfg.optFloat("x").getOrElse(() => cfg.getFloat("width")), cfg.optFloat("y").getOrElse(() => cfg.getFloat("height")));
  }
  #endregion

  /// <summary>
  /// Races all config URLs, then geocodes with the timeout from the winning config, then builds the
  /// config; the returned Future fails only if no config URL succeeds or parsing throws.
  /// </summary>
  public static Future<LORVARELConfig> apply(GoogleAnalytics.Client analytics, string[] urls) {
    // Each URL carries the current tick count as a query parameter, which makes every request
    // distinct, and is paired with its result so the winning source can be logged.
    var configF = Future.firstOfSuccessful(
      urls.Select(url => Config.apply(url + "?t=" + DateTime.Now.Ticks).map(cfg => F.t(cfg, url)))
    );
    configF.onSuccess(t => {
      Log.info("Config fetched from " + t._2);
      analytics.Event("fetches", "config", t._2);
    });
    // This handler sees the failure from firstOfSuccessful, reached when no URL produced a config.
    configF.onFailure(ex => {
      analytics.Event("errors", "config", ex.ToString());
    });

    return configF.map(_ => _._1).flatMap(c => {
      // Read before geocoding starts, because the geocoding timeout itself comes from the fetched
      // config.
      var geocodingTimeout = c.getFloat("geocoding.timeout-s");
      // Each override path is split on dots into segments; for example "a.b.c" becomes ["a", "b",
      // "c"] before being handed to VariableConfig.
      var overrides = c.getStringList("config.overrides").Select(o => (IList<string>) o.Split('.').ToList()).ToList();

      var detectedCountryCodeFuture = Future.firstOfSuccessful(geocodingUrls.Select(
        url => geocode(url, geocodingTimeout).map(countryCode => F.t(countryCode, url))
      ));
      detectedCountryCodeFuture.onSuccess(t => {
        Log.info("Geocoding completed from " + t._2 + ", value=" + t._1);
        analytics.Event("geocoding", "geocoded", t._1);
        analytics.Event("fetches", "geocoding", t._2);
      });
      detectedCountryCodeFuture.onFailure(ex => {
        analytics.Event("errors", "geocoding", "expired");
      });

      // A geocoding failure is recovered to errorCountryCode, so config construction continues
      // without a detected country.
      return detectedCountryCodeFuture.map(_ => _._1).recover(ex => F.some(errorCountryCode)).map(countryCode => {
        // These variables are what VariableConfig substitutes from; the country, app-version and
        // config-version values get a prefix ("country-", "appv-", "cfgv-"), while the two
        // platform values are passed as they are.
        var cfgVars = F.dict(
          F.t("full-platform", Platform.fullName),
          F.t("platform", Platform.name),
          F.t("country", "country-" + countryCode),
          F.t("app-ver", "appv-" + LORVARELSettings.appVersion),
          F.t("cfg-ver", "cfgv-" + version)
        );
        Log.info("Config variables: " + cfgVars.asString());
        // Any exception from the constructor, such as an unknown banner type or ads policy,
        // surfaces here inside the map and fails the returned Future.
        var cfg = new LORVARELConfig(new VariableConfig(c, cfgVars, overrides));
        Log.info("Config created.");

        return cfg;
      });
    });
  }

  /// <summary>
  /// Returns false when no banner section is configured; otherwise it returns the predicate's
  /// answer for the banner's network emitter.
  /// </summary>
  public bool adNetBannersEnabled(Fn<AdNetworkEmitter, bool> predicate) {
    return banner.map(cfg => predicate(cfg.adNetworks)).getOrElse(() => false);
  }

  /// <summary>
  /// Same rule as for banners, applied to the interstitials section.
  /// </summary>
  public bool adNetInterstitialsEnabled(Fn<AdNetworkEmitter, bool> predicate) {
    return interstitials.map(cfg => predicate(cfg.adNetworks)).getOrElse(() => false);
  }

  /// <summary>
  /// Same rule as for banners, applied to the incentivized section.
  /// </summary>
  public bool adNetIncentivizedEnabled(Fn<AdNetworkEmitter, bool> predicate) {
    return incentivized.map(cfg => predicate(cfg.adNetworks)).getOrElse(() => false);
  }

  /// <summary>
  /// Option fields print through their own ToString, so absent sections appear in their empty form
  /// rather than being left out.
  /// </summary>
  public override string ToString() {
    return "LORVARELConfig[" +
        "admob: " + admob + ", " +
        "adBuddiz: " + adBuddiz + ", " +
        "applifier: " + applifier + ", " +
        "chartboost: " + chartboost + ", " +
        "revmob: " + revmob + ", " +
        "vungle: " + vungle + ", " +
        "adColony: " + adColony + ", " +
        "inMobi: " + inMobi + ", " +
        "interstitials: " + interstitials + ", " +
        "incentivized: " + incentivized + ", " +
        "banner: " + banner + ", " +
        "adsEnabledWhen: " + adsEnabledWhen + ", " +
        "links: " + links + ", " +
        "underlying: " + underlying + "]";
  }
}
