// Replaces the maker's library: the ad networks, their config keys and the weighted pick.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Extensions;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum AdNetwork { AdMob, AdBuddiz, Applifier, AppLovin, Chartboost, RevMob, Vungle, AdColony, InMobi }

  public static class AdNetworkNames {
    public static readonly Dictionary<AdNetwork, string> map =
      Enum.GetValues<AdNetwork>().ToDictionary(n => n, n => n.ToString().ToLower());
  }

  public class AdNetworkEmitter {
    readonly Dictionary<AdNetwork, float> weights;

    AdNetworkEmitter(Dictionary<AdNetwork, float> weights) { this.weights = weights; }

    public static AdNetworkEmitter apply(IConfig services) {
      return new AdNetworkEmitter(AdNetworkNames.map
        .Where(p => !services.optFloat(p.Value).isEmpty)
        .ToDictionary(p => p.Key, p => services.getFloat(p.Value)));
    }

    public AdNetwork pick() {
      var r = UnityEngine.Random.value * weights.Values.Sum();
      foreach (var p in weights) if ((r -= p.Value) < 0) return p.Key;
      return weights.Keys.Last();
    }

    public override string ToString() { return "AdNetworkEmitter" + weights.asString(); }
  }
}
