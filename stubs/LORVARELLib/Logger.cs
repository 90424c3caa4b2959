// Replaces the maker's library: logging through the engine's Debug.
using UnityEngine;

namespace com.beltelor.LORVARELLib.Logger {
  public static class Log {
    public static void info(object o) { Debug.Log(o); }
    public static void warn(object o) { Debug.LogWarning(o); }
  }
}
