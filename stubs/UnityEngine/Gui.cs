// Stand-in for the Unity engine, not the engine: the screen and the immediate-mode GUI, which records what it draws.
namespace UnityEngine {
  public static class Screen {
    public static int width, height;
    public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
    public static int sleepTimeout;
  }

  public static class SleepTimeout {
    public const int NeverSleep = -1;
  }

  public enum TextAnchor { UpperRight, MiddleCenter }
  public enum FontStyle { Bold }

  public class GUIStyleState {
    public Color textColor;
  }

  public class RectOffset {
    public int right, bottom;
  }

  public class GUIStyle {
    public static GUIStyle none { get { return new GUIStyle(); } }

    public TextAnchor alignment;
    public int fontSize;
    public FontStyle fontStyle;
    public GUIStyleState normal = new GUIStyleState(), active = new GUIStyleState(),
      hover = new GUIStyleState(), focused = new GUIStyleState();
    public RectOffset padding = new RectOffset();

    public GUIStyle() {}

    public GUIStyle(GUIStyle other) {
      alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle;
      normal.textColor = other.normal.textColor; active.textColor = other.active.textColor;
      hover.textColor = other.hover.textColor; focused.textColor = other.focused.textColor;
      padding.right = other.padding.right; padding.bottom = other.padding.bottom;
    }
  }

  /// <summary>
  /// Each call adds a line to PlayerLoop.screen. A button returns true when it holds the frame's
  /// click and no button before it in this frame took it.
  /// </summary>
  public static class GUI {
    public static void DrawTexture(Rect position, Texture image) { PlayerLoop.draw("texture", image, position); }
    public static void Label(Rect position, string text, GUIStyle style) { PlayerLoop.draw("label", text, position, " " + style.normal.textColor); }
    public static bool Button(Rect position, string text, GUIStyle style) { return button(position, text); }
    public static bool Button(Rect position, Texture image, GUIStyle style) { return button(position, image); }

    static bool button(Rect position, object content) {
      PlayerLoop.draw("button", content, position);
      if (PlayerLoop.guiClick == null || !position.Contains(PlayerLoop.guiClick.Value)) return false;
      PlayerLoop.guiClick = null;
      return true;
    }
  }
}
