// Stand-in for BepInEx's configuration files (not served here): [Section] and Key = value lines.
using System.Globalization;
using System.Text;

namespace BepInEx.Configuration
{
    public sealed class ConfigFile
    {
        private readonly string _path;
        private readonly Dictionary<(string, string), string> _fileValues = new();
        private readonly List<(string Section, string Key, string Description, Func<object?> Value)> _bound = new();

        public ConfigFile(string path)
        {
            _path = path;
            if (!File.Exists(path))
            {
                return;
            }

            var section = "";
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                if (line.StartsWith('[') && line.EndsWith(']'))
                {
                    section = line[1..^1];
                }
                else if (!line.StartsWith('#') && line.IndexOf('=') is var at and > 0)
                {
                    _fileValues[(section, line[..at].Trim())] = line[(at + 1)..].Trim();
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description,
            AcceptableValueBase? acceptableValues)
        {
            var entry = new ConfigEntry<T>(acceptableValues);
            entry.Value = _fileValues.TryGetValue((section, key), out var text)
                ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
            // Binding the same section and key twice adds a second entry here and writes the key
            // twice, whereas BepInEx returns the existing entry.
            _bound.Add((section, key, description, () => entry.Value));
            Save();
            return entry;
        }

        // Writes every bound entry back, so a user finds each setting to edit.
        private void Save()
        {
            var text = new StringBuilder();
            foreach (var section in _bound.GroupBy(b => b.Section))
            {
                text.AppendLine($"[{section.Key}]");
                foreach (var b in section)
                {
                    var value = Convert.ToString(b.Value(), CultureInfo.InvariantCulture);
                    text.AppendLine().AppendLine($"## {b.Description}").AppendLine($"{b.Key} = {value}");
                }
                text.AppendLine();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path))!);
            File.WriteAllText(_path, text.ToString());
        }
    }

    public sealed class ConfigEntry<T>
    {
        private readonly AcceptableValueBase? _acceptableValues;
        private T _value = default!;

        internal ConfigEntry(AcceptableValueBase? acceptableValues)
        {
            _acceptableValues = acceptableValues;
        }

        public T Value
        {
            get => _value;
            // Setting a value here only clamps it, while BepInEx also raises SettingChanged and by
            // default saves the file.
            set => _value = _acceptableValues == null ? value : (T)_acceptableValues.Clamp(value!);
        }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        private readonly T _min;
        private readonly T _max;

        /// <summary>
        /// A minimum above the maximum is accepted here, unlike BepInEx, which throws.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue)
        {
            _min = minValue;
            _max = maxValue;
        }

        // A value outside the range is held at the nearest bound.
        public override object Clamp(object value)
        {
            return _min.CompareTo(value) > 0 ? _min : _max.CompareTo(value) < 0 ? _max : value;
        }
    }
}
