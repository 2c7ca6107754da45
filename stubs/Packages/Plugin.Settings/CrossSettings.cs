/*
 * Stand-in for the Xam.Plugins.Settings package, which no registry serves: only the members
 * TalraNix's Settings and PersistenceHelper call. CrossSettings.Current keeps string values in
 * settings.json in the app's data directory: the environment variable CYVITEC_DATA when set, else
 * "CyviTec" under the user's local application data folder. The file is read again on each call,
 * so a value written by another instance is seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new JsonFileSettings();

        private class JsonFileSettings : ISettings
        {
            private readonly object _lock = new object();

            private static string FilePath
            {
                get
                {
                    var folder = Environment.GetEnvironmentVariable("CYVITEC_DATA");
                    if (string.IsNullOrEmpty(folder))
                    {
                        folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "CyviTec");
                    }
                    Directory.CreateDirectory(folder);
                    return Path.Combine(folder, "settings.json");
                }
            }

            private static Dictionary<string, string> Read(string path)
            {
                return File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                    : new Dictionary<string, string>();
            }

            public string GetValueOrDefault(string key, string defaultValue)
            {
                lock (_lock)
                {
                    return Read(FilePath).TryGetValue(key, out var value) ? value : defaultValue;
                }
            }

            public bool AddOrUpdateValue(string key, string value)
            {
                lock (_lock)
                {
                    var path = FilePath;
                    var values = Read(path);
                    values[key] = value;
                    File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
                    return true;
                }
            }
        }
    }
}
