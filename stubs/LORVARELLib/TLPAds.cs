// Service stand-in for the ad networks and the licence check: prints which ad would show where.
using System;
using com.beltelor.LORVARELLib.Functional;
using Enabled = LORVARELConfig.AdsEnabledWhen;

namespace com.beltelor.LORVARELGame {
  public class TLPAds {
    readonly LORVARELConfig config;
    readonly bool enabled;

    public TLPAds(LORVARELConfig config) {
      this.config = config;
      var w = config.adsEnabledWhen;
      enabled = w is Enabled.Always || w is Enabled.Unlicensed u && !LicenceCheck.licensed(u);
    }

    Option<A> ifEnabled<A>(Option<A> section) { return enabled ? section : F.none<A>(); }

    void interstitial(string kind) {
      print(ifEnabled(config.interstitials).map(i => kind + " on " + i.adNetworks.pick())
        .getOrElse("no " + kind));
    }

    static void print(string s) { Console.WriteLine("Ads: " + s); }

    public void showStartInterstitial() { interstitial("start interstitial"); }
    public void showInterstitial() { interstitial("interstitial"); }
    public void showQuitInterstitial() { interstitial("quit interstitial"); }
    public void showBanner() {
      print(ifEnabled(config.banner).map(b => "banner " + b.type + " on " + b.adNetworks.pick())
        .getOrElse("no banner"));
    }
    public void hideBanner() { print("banner hidden"); }
    public void stopMidgameInterstitials() { print("midgame interstitials stopped"); }
  }

  static class LicenceCheck {
    public static bool licensed(Enabled.Unlicensed u) {
      Console.WriteLine("Licence check: refused");
      return false;
    }
  }
}
