// Replaces the maker's library: screen percentages and the platform the game runs on.
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Utilities {
  public static class ScreenUtils {
    public static float pWidthToAbs(float p) { return Screen.width * p / 100; }
    public static float pHeightToAbs(float p) { return Screen.height * p / 100; }
  }

  public static class Platform {
    public static readonly string name = new[] {
      OSPlatform.Linux, OSPlatform.Windows, OSPlatform.OSX, OSPlatform.FreeBSD
    }.First(RuntimeInformation.IsOSPlatform).ToString().ToLower();
    public static readonly string fullName =
      name + "-" + RuntimeInformation.OSArchitecture.ToString().ToLower();
  }
}
