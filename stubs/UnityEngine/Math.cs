// Stand-in for the Unity engine, not the engine: the vectors, rects, colours and maths the scripts use.
using System;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
  }

  public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    public float magnitude { get { return (float) Math.Sqrt(x * x + y * y + z * z); } }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
  }

  public struct Quaternion {
    public static Quaternion identity { get { return new Quaternion(); } }
  }

  public struct Rect {
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height) {
      this.x = x; this.y = y; this.width = width; this.height = height;
    }

    public bool Contains(Vector2 point) {
      return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
    }

    public override string ToString() {
      return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }
  }

  public struct Color {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color red { get { return new Color(1, 0, 0); } }
    public static Color white { get { return new Color(1, 1, 1); } }
    public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
  }

  public static class Mathf {
    public const float Deg2Rad = (float) (Math.PI * 2 / 360);
    public static int RoundToInt(float f) { return (int) Math.Round(f); }
    public static int FloorToInt(float f) { return (int) Math.Floor(f); }
    public static float Pow(float f, float p) { return (float) Math.Pow(f, p); }
    public static float Sin(float f) { return (float) Math.Sin(f); }
    public static float Cos(float f) { return (float) Math.Cos(f); }
    public static float Abs(float f) { return Math.Abs(f); }
  }

  public static class Random {
    static readonly System.Random random = new System.Random();

    /// <summary>0 to 1, both included, as in Unity.</summary>
    public static float value { get { return (float) random.Next(0, 1 << 24) / ((1 << 24) - 1); } }
    /// <summary>
    /// The maximum is never returned here, because NextDouble stays below 1, unlike Unity, whose
    /// float Range can return max.
    /// </summary>
    public static float Range(float min, float max) { return min + (max - min) * (float) random.NextDouble(); }
    /// <summary>The maximum is excluded.</summary>
    public static int Range(int min, int max) { return random.Next(min, max); }
  }
}
