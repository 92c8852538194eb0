// Stand-in for Unity's value types and maths, with only what src/ and the start call.
using System;

namespace UnityEngine {
  public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 one {
      get { return new Vector3(1, 1, 1); }
    }

    public static Vector3 up {
      get { return new Vector3(0, 1, 0); }
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) {
      return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Vector3 operator *(Vector3 a, float d) {
      return new Vector3(a.x * d, a.y * d, a.z * d);
    }
  }

  // Holds its turn as angles in degrees; Transform.Rotate adds to them.
  public struct Quaternion {
    /// <summary>
    /// Angles are kept as added, so they can pass 360 or go negative, where Unity's eulerAngles
    /// reads back within 0 to 360.
    /// </summary>
    public Vector3 eulerAngles;

    public static Quaternion identity {
      get { return new Quaternion(); }
    }
  }

  public struct Color {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public static Color operator -(Color x, Color y) {
      return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
    }

    public static Color Lerp(Color x, Color y, float t) {
      t = Math.Clamp(t, 0f, 1f);
      return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t,
                       x.a + (y.a - x.a) * t);
    }
  }

  public static class Mathf {
    public static float MoveTowards(float current, float target, float maxDelta) {
      if(Math.Abs(target - current) <= maxDelta) return target;
      return current + Math.Sign(target - current) * maxDelta;
    }

    public static int Clamp(int value, int min, int max) {
      return value < min ? min : value > max ? max : value;
    }

    public static float PingPong(float t, float length) {
      float m = t - MathF.Floor(t / (2 * length)) * 2 * length;
      return length - Math.Abs(m - length);
    }
  }

  public static class Random {
    private static System.Random rng = new System.Random();

    // Both ends can come out.
    public static float Range(float min, float max) {
      return min + (max - min) * (rng.Next(16777217) / 16777216f);
    }

    // The upper end is excluded.
    public static int Range(int min, int max) {
      return rng.Next(min, max);
    }
  }
}
