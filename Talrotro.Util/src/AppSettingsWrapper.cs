using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Talrotro.Util
{
    /// <summary>
    /// Callers wrap a block in "using (AppSettingsWrapper.Set(path))" so the configuration file is
    /// switched for that block and switched back on disposal.
    /// </summary>
    public abstract class AppSettingsWrapper : IDisposable
    {
        private class TemporarilySetAppConfig : AppSettingsWrapper
        {
            public static string NormalizePath(string path)
            {
                return Path.GetFullPath(new Uri(path).LocalPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToUpperInvariant();
            }

            /// <summary>
            /// The previous path is captured when the instance is created, before the constructor
            /// body switches files, so Dispose can restore it.
            /// </summary>
            private readonly string previousConfig = AppDomain.CurrentDomain.GetData("APP_CONFIG_FILE").ToString();

            private bool wasDisposed;

            public TemporarilySetAppConfig(string path)
            {
                // Paths are compared after normalization, so a file URI, a trailing separator or a
                // change of case naming the current file counts as the same file; then nothing is
                // switched and Dispose has nothing to undo.
                if (TemporarilySetAppConfig.NormalizePath(path) != TemporarilySetAppConfig.NormalizePath(previousConfig))
                {
                    AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", path);
                    AppSettingsWrapper.ResetConfig();
                    return;
                }
                // Marking the instance as already disposed makes Dispose skip the restore, since
                // no switch happened.
                wasDisposed = true;
            }

        	public override void Dispose()
            {
                if (!wasDisposed)
                {
                    AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", previousConfig);
                    AppSettingsWrapper.ResetConfig();
                    wasDisposed = true;
                }
                GC.SuppressFinalize(this);
            }
        }

        public abstract void Dispose();

        /// <summary>
        /// Unlike Set, this switch is permanent and nothing restores the earlier file.
        /// </summary>
        public static void RedirectConfigFile(string path = null)
        {
            if (path == null)
            {
                path = RegistrySettings.ApplicationConfigFile.Value;
            }
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", path);
            ResetConfig();
        }

        public static AppSettingsWrapper Set(string path = null)
        {
            if (path == null)
            {
                path = RegistrySettings.ApplicationConfigFile.Value;
            }
            return new TemporarilySetAppConfig(path);
        }

        private static void ResetConfig()
        {
            // ConfigurationManager caches its loaded configuration in private static fields;
            // clearing them forces the next read to load from the newly set APP_CONFIG_FILE.
            // Without this step the old settings stay in effect.
            // (Mono's ConfigurationManager has none of these fields: there nothing is cleared.)
            typeof(ConfigurationManager).GetField("s_initState", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, 0);
            typeof(ConfigurationManager).GetField("s_configSystem", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
            // The client path cache is cleared too, otherwise the old file path would still be
            // resolved.
            typeof(ConfigurationManager).Assembly.GetTypes().Where((Type x) => x.FullName == "System.Configuration.ClientConfigPaths").FirstOrDefault()?.GetField("s_current", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, null);
        }
    }
}
