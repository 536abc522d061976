// Stand-in for Unity's PlayerPrefs (UnityEngine), members the game calls only; kept in a JSON file so values survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    // The folder is GAME_PREFS_DIR, or ~/.local/share/throwing-game/prefs; the file is
    // playerprefs.json. It is read on first use and again whenever the setting points elsewhere,
    // and written on every change.
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";

        private static readonly object Sync = new object();
        private static Dictionary<string, object> values;
        private static string loadedFolder;

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (Sync)
            {
                object value;
                if (Values().TryGetValue(key, out value) && value is int)
                {
                    return (int)value;
                }
                return defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (Sync)
            {
                object value;
                if (Values().TryGetValue(key, out value) && value is string)
                {
                    return (string)value;
                }
                return defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static bool HasKey(string key)
        {
            lock (Sync)
            {
                return Values().ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (Sync)
            {
                if (Values().Remove(key))
                {
                    WriteFile();
                }
            }
        }

        public static void DeleteAll()
        {
            lock (Sync)
            {
                Values().Clear();
                WriteFile();
            }
        }

        public static void Save()
        {
            lock (Sync)
            {
                Values();
                WriteFile();
            }
        }

        /// <summary>
        /// Each change is written to disk at once, whereas Unity keeps changes in memory until Save
        /// is called or the application quits.
        /// </summary>
        private static void Set(string key, object value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (Sync)
            {
                Values()[key] = value;
                WriteFile();
            }
        }

        private static Dictionary<string, object> Values()
        {
            string folder = Folder();
            if (values == null || folder != loadedFolder)
            {
                values = ReadFile(folder);
                loadedFolder = folder;
            }
            return values;
        }

        private static string Folder()
        {
            string folder = Environment.GetEnvironmentVariable("GAME_PREFS_DIR");
            if (!string.IsNullOrEmpty(folder))
            {
                return folder;
            }
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            if (string.IsNullOrEmpty(home))
            {
                home = Environment.GetEnvironmentVariable("HOME") ?? ".";
            }
            return Path.Combine(home, ".local", "share", "throwing-game", "prefs");
        }

        private static Dictionary<string, object> ReadFile(string folder)
        {
            var result = new Dictionary<string, object>();
            string path = Path.Combine(folder, FileName);
            if (!File.Exists(path))
            {
                return result;
            }
            try
            {
                JObject root = JObject.Parse(File.ReadAllText(path));
                foreach (JProperty property in root.Properties())
                {
                    switch (property.Value.Type)
                    {
                        case JTokenType.Integer:
                            result[property.Name] = (int)(long)property.Value;
                            break;
                        case JTokenType.Float:
                            result[property.Name] = (float)(double)property.Value;
                            break;
                        case JTokenType.String:
                            result[property.Name] = (string)property.Value;
                            break;
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is IOException || e is InvalidCastException || e is OverflowException)
            {
                Debug.LogWarning("PlayerPrefs: cannot read " + path + ": " + e.Message);
            }
            return result;
        }

        private static void WriteFile()
        {
            Directory.CreateDirectory(loadedFolder);
            var root = new JObject();
            foreach (KeyValuePair<string, object> pair in values)
            {
                root[pair.Key] = JToken.FromObject(pair.Value);
            }
            string path = Path.Combine(loadedFolder, FileName);
            string temporary = path + ".tmp";
            File.WriteAllText(temporary, root.ToString(Formatting.Indented));
            File.Move(temporary, path, true);
        }
    }
}
