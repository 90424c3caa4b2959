// Service stand-in for the analytics client: prints each hit it would send and sends nothing.
using System;
using System.Linq;

namespace com.beltelor.GoogleAnalytics {
  public class GoogleAnalytics {
    public class Client {
      public void Event(
        string category, string action, string label = null, int? value = null,
        string customDimension = null, string customMetric = null
      ) {
        var parts = new object[] { category, action, label, value }.Where(p => p != null);
        Console.WriteLine("Analytics: " + string.Join(" / ", parts));
      }

      public void SessionEnd() { Console.WriteLine("Analytics: session end"); }
    }
  }
}
