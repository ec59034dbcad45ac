// Stand-in for BepInEx (the mod loader), not the real thing: config files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx.Logging;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly List<ConfigEntryBase> m_entries = new List<ConfigEntryBase>();
        // Every "Key = value" read from the file, kept for the binds to come.
        private readonly Dictionary<(string, string), string> m_read = new Dictionary<(string, string), string>();
        private readonly BepInPlugin m_owner;

        public ConfigFile(string path, bool saveOnInit, BepInPlugin owner = null)
        {
            ConfigFilePath = Path.GetFullPath(path);
            m_owner = owner;
            Read();
            if (saveOnInit)
            {
                Save();
            }
        }

        public string ConfigFilePath { get; }

        // The setting bound at that place, or null when none is.
        public ConfigEntryBase this[string section, string key] =>
            m_entries.FirstOrDefault(e => e.Definition.Section == section && e.Definition.Key == key);

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            ConfigEntryBase existing = this[section, key];
            if (existing != null)
            {
                return (ConfigEntry<T>)existing;
            }

            var entry = new ConfigEntry<T>(this, new ConfigDefinition(section, key), defaultValue, configDescription);
            if (m_read.TryGetValue((section, key), out string text) && entry.TryParse(text, out object value))
            {
                entry.Load(value);
            }
            m_entries.Add(entry);
            Save();
            return entry;
        }

        // Writes every bound setting to the file.
        public void Save()
        {
            var sb = new StringBuilder();
            sb.Append("## Settings file of ").AppendLine(m_owner != null ? m_owner.Name + " v" + m_owner.Version + " (" + m_owner.GUID + ")" : "a plug-in");
            foreach (string section in m_entries.Select(e => e.Definition.Section).Distinct())
            {
                sb.AppendLine().Append('[').Append(section).AppendLine("]");
                foreach (ConfigEntryBase entry in m_entries.Where(e => e.Definition.Section == section))
                {
                    sb.AppendLine();
                    string description = entry.Description.Description;
                    if (!string.IsNullOrEmpty(description))
                    {
                        foreach (string line in description.Split('\n'))
                        {
                            sb.Append("## ").AppendLine(line.TrimEnd('\r'));
                        }
                    }
                    sb.Append("# Setting type: ").AppendLine(entry.SettingType.Name);
                    sb.Append("# Default value: ").AppendLine(ConfigText.Write(entry.DefaultValue));
                    if (entry.Description.AcceptableValues != null)
                    {
                        sb.AppendLine(entry.Description.AcceptableValues.ToDescriptionString());
                    }
                    sb.Append(entry.Definition.Key).Append(" = ").AppendLine(entry.GetSerializedValue());
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, sb.ToString());
        }

        private void Read()
        {
            if (!File.Exists(ConfigFilePath))
            {
                return;
            }
            string section = "";
            foreach (string raw in File.ReadAllLines(ConfigFilePath))
            {
                string line = raw.TrimStart();
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                if (line[0] == '[' && line.TrimEnd().EndsWith("]"))
                {
                    section = line.Trim().Trim('[', ']').Trim();
                    continue;
                }
                // The value is everything after the first " = ", so '#', ';' and '|' in it stay.
                int at = line.IndexOf(" = ", StringComparison.Ordinal);
                int skip = 3;
                if (at < 0)
                {
                    at = line.IndexOf('=');
                    skip = 1;
                }
                if (at > 0 && section.Length != 0)
                {
                    string value = line.Substring(at + skip);
                    m_read[(section, line.Substring(0, at).Trim())] = skip == 1 ? value.Trim() : value;
                }
            }
        }
    }

    public sealed class ConfigDefinition
    {
        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }

        public string Section { get; }
        public string Key { get; }
    }

    public class ConfigDescription
    {
        /// <summary>
        /// Tags are dropped here, while BepInEx keeps them in ConfigDescription.Tags. A null
        /// description also becomes empty here, where BepInEx throws ArgumentNullException.
        /// </summary>
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description ?? "";
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType, object defaultValue, ConfigDescription description)
        {
            ConfigFile = configFile;
            Definition = definition;
            SettingType = settingType;
            DefaultValue = defaultValue;
            Description = description ?? new ConfigDescription("");
        }

        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }

        public string GetSerializedValue() => ConfigText.Write(BoxedValue);

        // A text that does not parse as the setting's type is ignored with a warning.
        public void SetSerializedValue(string value)
        {
            if (TryParse(value, out object parsed))
            {
                BoxedValue = parsed;
            }
        }

        internal bool TryParse(string text, out object value)
        {
            if (ConfigText.TryRead(text, SettingType, out value))
            {
                return true;
            }
            ConfigText.Log.LogWarning("Config " + Definition.Section + "." + Definition.Key + ": '" + text + "' is not a " + SettingType.Name + ", ignored.");
            return false;
        }

        // Sets the value (clamped) without an event or a save: used when binding.
        internal abstract void Load(object value);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T m_value;

        internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription description)
            : base(configFile, definition, typeof(T), defaultValue, description)
        {
            m_value = Clamp(defaultValue);
        }

        public event EventHandler SettingChanged;

        public T Value
        {
            get => m_value;
            set
            {
                T clamped = Clamp(value);
                if (EqualityComparer<T>.Default.Equals(clamped, m_value))
                {
                    return;
                }
                m_value = clamped;
                // Saves on every change. BepInEx saves only while the file's SaveOnConfigSet is
                // true, which is its default. It also raises the ConfigFile's own SettingChanged
                // event, which this stub lacks.
                ConfigFile.Save();
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override object BoxedValue
        {
            get => Value;
            set => Value = (T)value;
        }

        internal override void Load(object value) => m_value = Clamp((T)value);

        private T Clamp(T value) => Description.AcceptableValues != null ? (T)Description.AcceptableValues.Clamp(value) : value;
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
        public abstract string ToDescriptionString();
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        /// <summary>
        /// This stub accepts any bounds. BepInEx throws when a bound is null or when the minimum is
        /// not below the maximum.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }
        public T MaxValue { get; }

        /// <summary>
        /// Clamping matches BepInEx: a value below MinValue becomes MinValue and one above MaxValue
        /// becomes MaxValue. For example, with a range of 0 to 10, 12 becomes 10.
        /// </summary>
        public override object Clamp(object value)
        {
            if (MinValue.CompareTo(value) > 0)
            {
                return MinValue;
            }
            return MaxValue.CompareTo(value) < 0 ? MaxValue : value;
        }

        public override string ToDescriptionString() =>
            "# Acceptable value range: From " + ConfigText.Write(MinValue) + " to " + ConfigText.Write(MaxValue);
    }

    // How values are written to and read from the file: invariant culture, bool as true/false, enums by name, strings whole.
    internal static class ConfigText
    {
        public static readonly ManualLogSource Log = new ManualLogSource("BepInEx");

        public static string Write(object value)
        {
            switch (value)
            {
                case null: return "";
                case bool b: return b ? "true" : "false";
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable x: return x.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        public static bool TryRead(string text, Type type, out object value)
        {
            try
            {
                value = type == typeof(string) ? (object)text
                    : type.IsEnum ? Enum.Parse(type, text.Trim(), true)
                    : type == typeof(bool) ? (object)bool.Parse(text.Trim())
                    : Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                value = null;
                return false;
            }
        }
    }
}
