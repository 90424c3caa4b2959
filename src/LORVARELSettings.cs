// The game's settings: its version, and the config shipped beside the built game.
using System;
using System.IO;

public static class LORVARELSettings
{
    public const string appVersion = "1";
    public static string[] configUrls = { new Uri(Path.Combine(AppContext.BaseDirectory, "config.json")).AbsoluteUri };
}
