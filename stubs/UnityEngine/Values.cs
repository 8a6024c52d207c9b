// Stand-in for the Unity engine, written from the scripts' calls: vectors, colours, random numbers,
// game time, saved preferences, keys, quitting and scene loading.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 back => new Vector3(0, 0, -1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        // Lands exactly on the target once it is within one step.
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 toTarget = target - current;
            float distance = toTarget.magnitude;
            return distance <= maxDistanceDelta || distance == 0 ? target : current + toTarget * (maxDistanceDelta / distance);
        }
    }

    public struct Quaternion
    {
        /// <summary>
        /// Gives a quaternion with no components at all, unlike Unity, whose identity has w equal
        /// to 1.
        /// </summary>
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        // The maximum is excluded.
        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);

        // Both ends are included.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * generator.Next(int.MaxValue) / (int.MaxValue - 1f);
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step of one sixtieth of a second, and time counts frames at that rate, unlike
        /// Unity, which measures real elapsed time for both.
        /// </summary>
        public static float deltaTime => 1 / 60f;
        public static float time => PlayerLoop.frame / 60f;
    }

    /// <summary>Kept in memory for one run of the program.</summary>
    public static class PlayerPrefs
    {
        internal static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0) =>
            values.TryGetValue(key, out object value) && value is float number ? number : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class Input
    {
        public static bool GetKey(string name) => name == PlayerLoop.heldKey;

        // Only in the first frame of a hold.
        public static bool GetKeyDown(string name) => GetKey(name) && name != PlayerLoop.lastKey;
    }

    public static class Application
    {
        internal static bool quitting;

        /// <summary>
        /// Only sets a flag, unlike Unity, which closes the running player.
        /// </summary>
        public static void Quit() => quitting = true;
    }

    public static class Screen
    {
        public static bool fullScreen = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() =>
            new Scene { name = PlayerLoop.scenes[PlayerLoop.active].name, buildIndex = PlayerLoop.active };

        // Takes effect at the end of the current frame.
        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.pending = sceneBuildIndex;

        public static void LoadScene(string sceneName)
        {
            int index = PlayerLoop.scenes.FindIndex(s => s.name == sceneName);
            if (index < 0) throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded");
            LoadScene(index);
        }
    }
}
