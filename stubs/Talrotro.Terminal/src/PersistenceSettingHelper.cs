// Stand-in for the terminal's persistence store, which these machines lack: values are kept in a text file
// (the setting TALROTRO_PERSISTENCE_FILE names it; by default persistence.txt in the user's application data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Talrotro.Util
{
    public static class PersistenceSettingHelper
    {
        private static readonly object Sync = new object();

        private static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("TALROTRO_PERSISTENCE_FILE");
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Talrotro", "persistence.txt")
                    : path;
            }
        }

        public static object GetPersistenceSetting(string collectionId, uint version, string name)
        {
            string value;
            lock (Sync) return Load().TryGetValue(Key(collectionId, version, name), out value) ? value : null;
        }

        public static void SetPersistenceSetting(string collectionId, uint version, string name, object value)
        {
            lock (Sync)
            {
                var values = Load();
                if (value == null) values.Remove(Key(collectionId, version, name));
                else values[Key(collectionId, version, name)] = value.ToString();
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
            }
        }

        private static string Key(string collectionId, uint version, string name)
        {
            return collectionId + "/" + version + "/" + name;
        }

        private static Dictionary<string, string> Load()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
            return values;
        }
    }
}
