// Stand-in for the BepInEx mod loader: the plug-in attribute and base class, a config file of
// [section] and key = value lines, and a console log. Not the real loader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID, Name, Version;
        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; Version = version; }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; }
        public ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
            Logger = new ManualLogSource(info.Name);
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<(string section, string key), string> values = new Dictionary<(string, string), string>();

        public ConfigFile(string path)
        {
            this.path = path;
            string section = null;
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                if (line.StartsWith("[")) section = line.Trim('[', ']', ' ');
                else if (line.IndexOf('=') is int equals and >= 0 && !line.StartsWith("#"))
                    values[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            var entry = new ConfigEntry<T> { range = configDescription.AcceptableValues };
            entry.Value = values.TryGetValue((section, key), out string saved) ? Parse<T>(saved) : defaultValue;
            entry.save = value => Set(section, key, value);
            Set(section, key, entry.Value);
            return entry;
        }

        private static T Parse<T>(string text) =>
            typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), text) : (T)Convert.ChangeType(text, typeof(T));

        private void Set(string section, string key, object value)
        {
            values[(section, key)] = value.ToString();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, values.GroupBy(v => v.Key.section).SelectMany(s =>
                s.Select(v => $"{v.Key.key} = {v.Value}").Prepend($"[{s.Key}]").Append("")));
        }
    }

    public class ConfigEntry<T>
    {
        private T value;
        internal Action<T> save;
        internal AcceptableValueBase range;

        /// <summary>Kept within the range; a change is saved to the file.</summary>
        public T Value
        {
            get => value;
            set
            {
                if (range != null) value = (T)range.Clamp(value);
                if (Equals(this.value, value)) return;
                this.value = value;
                save?.Invoke(value);
            }
        }
    }

    public class ConfigDescription
    {
        public AcceptableValueBase AcceptableValues { get; }
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null) { AcceptableValues = acceptableValues; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        private readonly T min, max;
        public AcceptableValueRange(T minValue, T maxValue) { min = minValue; max = maxValue; }
        public override object Clamp(object value) =>
            min.CompareTo(value) > 0 ? min : max.CompareTo(value) < 0 ? max : value;
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;
        public ManualLogSource(string sourceName) { this.sourceName = sourceName; }
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{sourceName}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{sourceName}] {data}");
    }
}
