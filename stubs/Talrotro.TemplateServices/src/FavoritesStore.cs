// Stand-in for the remote per-user favourites store of the template library: one XML text per key, kept
// in a file under the folder the setting TALROTRO_FAVORITES_DIR names (default: the user's local
// application data, Talrotro/Favorites/<user>).
using System;
using System.IO;

namespace Talrotro.TemplateServices
{
    public static class FavoritesStore
    {
        static string Folder
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("TALROTRO_FAVORITES_DIR");
                return string.IsNullOrEmpty(dir)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Talrotro", "Favorites", Environment.UserName)
                    : dir;
            }
        }

        /// <summary>The text stored under the key, or null.</summary>
        public static string Get(string key)
        {
            var file = Path.Combine(Folder, key + ".xml");
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        public static void Put(string key, string xml)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, key + ".xml"), xml);
        }
    }
}
