/*
 * Setting classes behind ISetting. PersistentSettingRegistry reads and writes one named value
 * through IRegistryKey, with optional converters. The Hybrid class pairs two of them for reading
 * and writing. SettingSafe wraps any setting to absorb one exception type. ApiRegistrySetting
 * reads text through a supplied lookup function. PersistenceSetting goes through
 * PersistenceSettingHelper. The writable ones raise Updated after a successful write.
 */
using System;
using Microsoft.Win32;

namespace Talrotro.Util
{
    /// <summary>
    /// A typed setting kept as one value of a registry key ("" is the key's default value). A missing key or
    /// value reads as the default; strings that do not parse throw FormatException or ArgumentException.
    /// </summary>
    public class PersistentSettingRegistry<T> : ISettingDefault<T>
    {
        public delegate object ToRegistryValueConverter(T value);

        public delegate T FromRegistryValueConverter(object value);

        /// <summary>
        /// _key.Key is fetched on every access rather than cached, so each read or write sees the
        /// key as it is at that moment.
        /// </summary>
        private readonly IRegistryKey _key;
        private readonly string _name;
        private readonly T _defaultValue;
        private readonly ToRegistryValueConverter _toRegistry;
        private readonly FromRegistryValueConverter _fromRegistry;

        public event Action<T> Updated;

        public PersistentSettingRegistry(IRegistryKey key, string subKeyName, T defaultValue)
            : this(key, subKeyName, defaultValue, null, null)
        {
        }

        public PersistentSettingRegistry(IRegistryKey key, string subKeyName, T defaultValue,
            ToRegistryValueConverter toRegistry, FromRegistryValueConverter fromRegistry)
        {
            _key = key;
            _name = subKeyName;
            _defaultValue = defaultValue;
            _toRegistry = toRegistry;
            _fromRegistry = fromRegistry;
        }

        public T DefaultValue
        {
            get { return _defaultValue; }
        }

        public T Value
        {
            get
            {
                RegistryKey key = _key.Key;
                object stored = key == null ? null : key.GetValue(_name);
                if (stored == null)
                    return _defaultValue;
                // A custom converter only ever receives a non-null stored value.
                if (_fromRegistry != null)
                    return _fromRegistry(stored);
                return FromStored(stored);
            }
            set
            {
                RegistryKey key = _key.Key;
                if (key == null)
                    throw new InvalidOperationException("The registry key cannot be written");
                // Assigning null deletes the value, with no error if it is absent, so the next
                // read returns the default rather than null.
                if (value == null)
                    key.DeleteValue(_name, false);
                else if (_toRegistry != null)
                    key.SetValue(_name, _toRegistry(value));
                else if (value is int)
                    key.SetValue(_name, value, RegistryValueKind.DWord);
                else if (value is string[])
                    key.SetValue(_name, value, RegistryValueKind.MultiString);
                else
                    key.SetValue(_name, value.ToString());
                // Raised only after SetValue succeeded, on the setter's thread; a throwing write
                // skips it.
                Updated?.Invoke(value);
            }
        }

        internal static T FromStored(object stored)
        {
            // Nullable types use their underlying type, so int? reads a DWord 5 back as 5.
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsInstanceOfType(stored))
                return (T)stored;
            if (type.IsEnum)
                return (T)Enum.Parse(type, stored.ToString());
            // The invariant culture means "1.5" reads as 1.5 whatever the user's locale.
            return (T)Convert.ChangeType(stored, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A string-like setting that reads a primary value when one is set, else the value nameRead, else the
    /// default; it writes to nameWrite.
    /// </summary>
    public class PersistentSettingRegistryHybrid<T> : ISetting<T>
    {
        private readonly PersistentSettingRegistry<T> _read;
        private readonly PersistentSettingRegistry<T> _write;
        /// <summary>
        /// Held in memory only, never written. For a reference type, null means unset. For a
        /// non-nullable value type T the boxed value is never null, so Value never reads the
        /// registry.
        /// </summary>
        private T _primaryValue;

        public event Action<T> Updated
        {
            add { _write.Updated += value; }
            remove { _write.Updated -= value; }
        }

        /// <summary>
        /// Both inner settings share the same key and default.
        /// </summary>
        public PersistentSettingRegistryHybrid(IRegistryKey key, string nameRead, string nameWrite, T defaultValue)
        {
            _read = new PersistentSettingRegistry<T>(key, nameRead, defaultValue);
            _write = new PersistentSettingRegistry<T>(key, nameWrite, defaultValue);
        }

        public void SetPrimaryValue(T value)
        {
            _primaryValue = value;
        }

        public T Value
        {
            // A write goes to nameWrite while a read uses the primary value or nameRead, so unless
            // the two names match, a written value is not what the next read returns.
            get { return _primaryValue != null ? _primaryValue : _read.Value; }
            set { _write.Value = value; }
        }
    }

    /// <summary>
    /// Returns the given default when reading or writing the underlying setting throws TEx.
    /// </summary>
    public class SettingSafe<T, TEx> : ISetting<T> where TEx : Exception
    {
        private readonly ISetting<T> _setting;
        private readonly T _defaultValue;

        public event Action<T> Updated
        {
            add { _setting.Updated += value; }
            remove { _setting.Updated -= value; }
        }

        public SettingSafe(ISetting<T> setting, T defaultValue)
        {
            _setting = setting;
            _defaultValue = defaultValue;
        }

        public T Value
        {
            get
            {
                // Only TEx and its subclasses are caught; any other exception propagates. A failed
                // write is dropped silently, and the inner Updated is not raised.
                try { return _setting.Value; }
                catch (TEx) { return _defaultValue; }
            }
            set
            {
                try { _setting.Value = value; }
                catch (TEx) { }
            }
        }
    }

    /// <summary>
    /// A read-only setting from the terminal's API registry (section and key), parsed into T.
    /// </summary>
    public class ApiRegistrySetting<T> : ISetting<T>
    {
        private readonly string _section;
        private readonly string _key;
        private readonly Func<string, string, string> _getKey;
        private readonly T _defaultValue;

        /// <summary>
        /// Handlers are discarded, so subscribers never hear of changes.
        /// </summary>
        public event Action<T> Updated
        {
            add { }
            remove { }
        }

        public ApiRegistrySetting(string section, string key, Func<string, string, string> getKey, T defaultValue)
        {
            _section = section;
            _key = key;
            _getKey = getKey;
            _defaultValue = defaultValue;
        }

        public T Value
        {
            get
            {
                // Null or empty text returns the default. Whitespace-only text trims to "", which
                // fails the bool parse and throws FormatException in ChangeType for numbers, both
                // ending in the default; for T string it returns "".
                string text = _getKey(_section, _key);
                if (string.IsNullOrEmpty(text))
                    return _defaultValue;
                text = text.Trim();
                if (typeof(T) == typeof(bool))
                {
                    int number;
                    bool flag;
                    // Numbers count as booleans: "0" is false and "2" or "-1" is true. Other text
                    // goes through bool.TryParse, which ignores case, and anything else returns
                    // the default.
                    if (int.TryParse(text, out number))
                        return (T)(object)(number != 0);
                    return bool.TryParse(text, out flag) ? (T)(object)flag : _defaultValue;
                }
                try
                {
                    // Only FormatException is caught; an OverflowException such as "99999999999"
                    // for int, or an InvalidCastException, propagates.
                    return (T)Convert.ChangeType(text, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    return _defaultValue;
                }
            }
            // The setting is read-only; every write throws.
            set { throw new NotSupportedException(); }
        }
    }

    /// <summary>
    /// A typed setting in one collection of the terminal's persistence store.
    /// </summary>
    public class PersistenceSetting<T> : ISettingDefault<T>
    {
        private readonly string _collectionId;
        /// <summary>
        /// Passed with collection and name on every read and write.
        /// </summary>
        private readonly uint _version;
        private readonly string _name;
        private readonly T _defaultValue;
        private readonly Func<T, object> _toStore;
        private readonly Func<object, T> _fromStore;

        public event Action<T> Updated;

        public PersistenceSetting(string collectionId, uint version, string name, T defaultValue)
            : this(collectionId, version, name, defaultValue, null, null)
        {
        }

        public PersistenceSetting(string collectionId, uint version, string name, T defaultValue,
            Func<T, object> toStore, Func<object, T> fromStore)
        {
            _collectionId = collectionId;
            _version = version;
            _name = name;
            _defaultValue = defaultValue;
            _toStore = toStore;
            _fromStore = fromStore;
        }

        public T DefaultValue
        {
            get { return _defaultValue; }
        }

        public T Value
        {
            get
            {
                object stored = PersistenceSettingHelper.GetPersistenceSetting(_collectionId, _version, _name);
                if (stored == null)
                    return _defaultValue;
                // A null result yields the default. Otherwise the value is converted by
                // _fromStore, or by the same FromStored rules as the registry setting.
                return _fromStore != null ? _fromStore(stored) : PersistentSettingRegistry<T>.FromStored(stored);
            }
            set
            {
                // Without a converter everything is stored as text. Example: int 5 is stored as
                // "5" and read back through ChangeType as 5. Null is handed to the helper as null.
                object stored = value == null ? null : (_toStore != null ? _toStore(value) : value.ToString());
                PersistenceSettingHelper.SetPersistenceSetting(_collectionId, _version, _name, stored);
                Updated?.Invoke(value);
            }
        }
    }

    /// <summary>
    /// When kept in PersistentSettingRegistry, these enums are written by name through ToString and
    /// read back with Enum.Parse.
    /// </summary>
    public enum RefreshSetting
    {
        EntireWorksheet,
        AllWorkbooks
    }

    public enum TsapiSystemSetting
    {
        Production,
        Beta
    }

    public enum TbapiSystemSetting
    {
        Production,
        Beta
    }

    public enum EmsxSystemSetting
    {
        Production,
        Beta
    }
}
