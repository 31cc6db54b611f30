// A stand-in for Unity, not Unity: the values and services that the scripts call, kept in memory.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        // Degrees about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z)
        {
            float r = MathF.PI / 360, sx = MathF.Sin(x * r), cx = MathF.Cos(x * r), sy = MathF.Sin(y * r), cy = MathF.Cos(y * r),
                sz = MathF.Sin(z * r), cz = MathF.Cos(z * r);
            return new Quaternion(cy * sx * cz + sy * cx * sz, sy * cx * cz - cy * sx * sz, cy * cx * sz - sy * sx * cz, cy * cx * cz + sy * sx * sz);
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            float d = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w, k = d < 0 ? -1 : 1, angle = MathF.Acos(MathF.Min(d * k, 1)),
                s = MathF.Sin(angle), ka = s < 1e-6f ? 1 - t : MathF.Sin((1 - t) * angle) / s, kb = k * (s < 1e-6f ? t : MathF.Sin(t * angle) / s);
            return new Quaternion(ka * a.x + kb * b.x, ka * a.y + kb * b.y, ka * a.z + kb * b.z, ka * a.w + kb * b.w);
        }
    }

    /// <summary>
    /// Prefs live in memory for one process only, unlike Unity, which writes them to disk so they
    /// last between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static int GetInt(string key) => prefs.GetValueOrDefault(key) is int i ? i : 0;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static string GetString(string key) => prefs.GetValueOrDefault(key) as string ?? "";
        public static void SetString(string key, string value) => prefs[key] = value;
    }

    public static class Input
    {
        public static bool GetMouseButtonDown(int button) => button == Engine.button;
    }

    public sealed class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>
        /// Only sets the flag that ends the host's loop, unlike a Unity player, which closes.
        /// </summary>
        public static void Quit() => Engine.quit = true;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text; }
    public class Image : Component { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.next = sceneBuildIndex;
    }
}
