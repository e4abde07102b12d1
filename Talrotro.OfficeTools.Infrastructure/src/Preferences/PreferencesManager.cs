/*
 * Exposes one shared preferences object per process through Instance; the Preferences getter loads
 * from disk when nothing is held yet, and SavePreferences writes back whatever that getter
 * returns. The internal constructor, visible to the test assembly, lets a manager use any file
 * path instead of the user's.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using NLog;

[assembly: InternalsVisibleTo("Talrotro.OfficeTools.Infrastructure.Tests")]

namespace Talrotro.OfficeTools.Infrastructure.Preferences
{
    /// <summary>
    /// Holds the user's preferences, kept as an XML file in the user's application data folder.
    /// They are read on first use and again on each LoadPreferences; a missing or unreadable file
    /// gives the defaults.
    /// </summary>
    public class PreferencesManager
    {
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Lazy's default mode is thread-safe, so only one manager is built, on the first read of
        /// Instance.
        /// </summary>
        private static readonly Lazy<PreferencesManager> INSTANCE = new Lazy<PreferencesManager>(() => new PreferencesManager(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Talrotro", "OfficeTools", "Preferences.xml")));
        /// <summary>
        /// XmlSerializer writes only public read/write properties, so every saved option needs both
        /// a public getter and setter.
        /// </summary>
        private static readonly XmlSerializer SERIALIZER = new XmlSerializer(typeof(Preferences));

        private readonly string _path;
        private Preferences _preferences;

        internal PreferencesManager(string path)
        {
            _path = path;
        }

        public static PreferencesManager Instance
        {
            get { return INSTANCE.Value; }
        }

        public Preferences Preferences
        {
            get
            {
                if (_preferences == null)
                {
                    LoadPreferences();
                }
                return _preferences;
            }
        }

        public void LoadPreferences()
        {
            try
            {
                if (File.Exists(_path))
                {
                    using (FileStream stream = File.OpenRead(_path))
                    {
                        _preferences = (Preferences)SERIALIZER.Deserialize(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                LOGGER.Warn(ex, "Could not read the preferences from {0}", _path);
            }
            // Defaults come only when nothing is held; a reload that finds no file or fails keeps
            // the values already in memory.
            if (_preferences == null)
            {
                _preferences = new Preferences();
            }
        }

        public void SavePreferences()
        {
            // The folder may not exist before the first save; File.Create then replaces any
            // existing file, and errors here reach the caller.
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            using (FileStream stream = File.Create(_path))
            {
                SERIALIZER.Serialize(stream, Preferences);
            }
        }
    }
}
