using UnityEngine;

/// <summary>
/// Outlined text: the text in the outline colour one pixel off each way, then in the style's own
/// colour on top.
/// </summary>
public static class OGUI
{
    public static void DrawOutline(Rect rect, string text, GUIStyle style, Color outlineColor)
    {
        GUIStyle outlineStyle = new GUIStyle(style);
        outlineStyle.normal.textColor = outlineColor;
        GUI.Label(new Rect(rect.x - 1, rect.y, rect.width, rect.height), text, outlineStyle);
        GUI.Label(new Rect(rect.x + 1, rect.y, rect.width, rect.height), text, outlineStyle);
        GUI.Label(new Rect(rect.x, rect.y - 1, rect.width, rect.height), text, outlineStyle);
        GUI.Label(new Rect(rect.x, rect.y + 1, rect.width, rect.height), text, outlineStyle);
        GUI.Label(rect, text, style);
    }
}
