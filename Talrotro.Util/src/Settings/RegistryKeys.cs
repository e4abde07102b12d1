using Microsoft.Win32;

namespace Talrotro.Util
{
    /// <summary>
    /// A registry key that a setting reads and writes; opened when first used.
    /// </summary>
    public interface IRegistryKey
    {
        /// <summary>The open key, or null when it does not exist and may not be created.</summary>
        RegistryKey Key { get; }
    }

    /// <summary>
    /// A registry hive and the root below which the product keeps its keys.
    /// </summary>
    public interface IRegistryHive
    {
        RegistryKey Root { get; }

        string Prefix { get; }
    }

    public class HKeyCurrentUser : IRegistryHive
    {
        public RegistryKey Root { get { return Registry.CurrentUser; } }

        public string Prefix { get { return @"Software\Talrotro\"; } }
    }

    public class HKeyLocalMachine : IRegistryHive
    {
        public RegistryKey Root { get { return Registry.LocalMachine; } }

        public string Prefix { get { return @"Software\Talrotro\"; } }
    }

    /// <summary>Class keys are named in full.</summary>
    public class HKeyClassesRoot : IRegistryHive
    {
        public RegistryKey Root { get { return Registry.ClassesRoot; } }

        public string Prefix { get { return string.Empty; } }
    }

    public class TalrotroRegistryKey<THive> : IRegistryKey where THive : IRegistryHive, new()
    {
        private readonly string _subKey;
        private readonly bool _create;
        private RegistryKey _key;

        public TalrotroRegistryKey(string subKey, bool create)
        {
            _subKey = subKey;
            _create = create;
        }

        public RegistryKey Key
        {
            get
            {
                if (_key == null)
                {
                    THive hive = new THive();
                    string path = hive.Prefix + _subKey;
                    _key = _create ? hive.Root.CreateSubKey(path) : hive.Root.OpenSubKey(path, true);
                }
                return _key;
            }
        }
    }
}
