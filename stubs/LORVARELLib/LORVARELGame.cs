// Replaces the maker's library: the game singleton holding analytics, configuration and ads.
using com.beltelor.LORVARELLib.Concurrent;
using Analytics = com.beltelor.GoogleAnalytics.GoogleAnalytics;

namespace com.beltelor.LORVARELGame {
  public interface IAdsEnabledWhen {}

  public class LORVARELGame {
    static LORVARELGame _instance;
    public static LORVARELGame instance { get { return _instance ?? (_instance = new LORVARELGame()); } }

    public readonly Analytics.Client analytics = new Analytics.Client();
    public readonly Future<LORVARELConfig> configuration;
    public readonly Future<TLPAds> ads;

    LORVARELGame() {
      configuration = LORVARELConfig.apply(analytics, LORVARELSettings.configUrls);
      ads = configuration.map(c => new TLPAds(c));
    }
  }
}
