// Stand-in for the BepInEx mod loader: the plugin attributes, BaseUnityPlugin with its Config
// and Logger, a config file that is really read and written, and a log source that writes to
// standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }

        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public string DependencyGUID { get; }

        public BepInDependency(string DependencyGUID) => this.DependencyGUID = DependencyGUID;
    }

    /// <summary>The folders of the game the mod loader runs in; the host may point it elsewhere.</summary>
    public static class Paths
    {
        public static string GameRootPath { get; set; } = Directory.GetCurrentDirectory();
        public static string ConfigPath => Path.Combine(GameRootPath, "BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase
    {
        public string Section, Key, Description;

        internal abstract string Text { get; set; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        public T Value { get; set; }

        internal override string Text
        {
            get => Convert.ToString(Value, CultureInfo.InvariantCulture);
            // A text that does not convert to T throws here; for example "x" into an int gives
            // FormatException. BepInEx instead logs a warning and keeps the old value.
            set => Value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>An ini-style file: "[section]" lines, "key = value" lines and "#" comment lines.</summary>
    public class ConfigFile
    {
        readonly string path;
        readonly Dictionary<(string, string), string> values = new Dictionary<(string, string), string>();
        readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string path)
        {
            this.path = path;
            Read();
        }

        /// <summary>
        /// Binding the same section and key twice adds a second entry here, and Reload then sets
        /// both. BepInEx returns the entry already bound.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T> { Section = section, Key = key, Description = description, Value = defaultValue };
            entries.Add(entry);
            if (values.TryGetValue((section, key), out var text))
            {
                entry.Text = text;
            }
            else
            {
                values[(section, key)] = entry.Text;
                Save();
            }
            return entry;
        }

        public void Reload()
        {
            Read();
            foreach (var entry in entries)
            {
                if (values.TryGetValue((entry.Section, entry.Key), out var text))
                {
                    entry.Text = text;
                }
            }
        }

        void Read()
        {
            values.Clear();
            if (!File.Exists(path))
            {
                return;
            }
            var section = "";
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                var equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (!line.StartsWith("#") && equals > 0)
                {
                    values[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
                }
            }
        }

        /// <summary>
        /// Only a "## description" line goes above each value. The header and the setting-type and
        /// default-value comment lines that BepInEx writes are left out.
        /// </summary>
        void Save()
        {
            var text = new StringBuilder();
            foreach (var section in values.Keys.GroupBy(k => k.Item1))
            {
                text.AppendLine($"[{section.Key}]").AppendLine();
                foreach (var key in section)
                {
                    var entry = entries.Find(e => e.Section == key.Item1 && e.Key == key.Item2);
                    if (entry != null)
                    {
                        text.AppendLine("## " + entry.Description);
                    }
                    text.AppendLine($"{key.Item2} = {values[key]}").AppendLine();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString());
        }
    }
}

namespace BepInEx.Logging
{
    public enum LogLevel
    {
        None = 0,
        Error = 2,
    }

    public class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public void Log(LogLevel level, object data) => Console.WriteLine($"[{level,-5}: {SourceName}] {data}");

        public void LogError(object data) => Log(LogLevel.Error, data);
    }
}
