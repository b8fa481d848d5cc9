// Stand-in for Unity's static services: Time, Debug, Application, QualitySettings, AudioListener,
// PlayerPrefs (kept in the file that the host names) and Resources (the prefabs the host registers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>Prints the URL, as no browser or store is here.</summary>
        public static void OpenURL(string url) => Console.WriteLine("open " + url);
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, int> values;

        private static Dictionary<string, int> Values => values ??= File.Exists(Runtime.PrefsFile)
            ? File.ReadAllLines(Runtime.PrefsFile).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            File.WriteAllLines(Runtime.PrefsFile, Values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }

    public static class Resources
    {
        public static Object Load(string path) => Runtime.LoadPrefab(path);
    }
}
