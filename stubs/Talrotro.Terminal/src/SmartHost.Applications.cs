// Stand-in for the SmartClient's application registry (SmartHost.Applications), which these machines lack. The
// installed Excel applications are the folders <root>/<ProgId>/<version>/ under the folder the setting
// TALROTRO_SMARTCLIENT_APPS names; a version folder holds the application's files and its metadata.xml.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Talrotro.SmartClient.RemoteServices
{
    public static partial class SmartHost
    {
        public static class Applications
        {
            public static SmartApplicationSet Excel => new SmartApplicationSet(Environment.GetEnvironmentVariable("TALROTRO_SMARTCLIENT_APPS"));
        }
    }

    /// <summary>The installed applications of one kind; the indexer gives the one with that ProgId, or null.</summary>
    public class SmartApplicationSet : IEnumerable<SmartApplication>
    {
        private readonly string _root;

        public SmartApplicationSet(string root)
        {
            _root = root;
        }

        public SmartApplication this[string progId] => this.FirstOrDefault(a => string.Equals(a.ProgId, progId, StringComparison.OrdinalIgnoreCase));

        public IEnumerator<SmartApplication> GetEnumerator()
        {
            var folders = string.IsNullOrEmpty(_root) || !Directory.Exists(_root) ? new string[0] : Directory.GetDirectories(_root);
            return folders.Select(f => new SmartApplication(f)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SmartApplication
    {
        private readonly string _folder;

        public SmartApplication(string folder)
        {
            _folder = folder;
            Versions = new SmartApplicationVersions(folder);
        }

        public string ProgId => Path.GetFileName(_folder);

        public SmartApplicationVersions Versions { get; }

        /// <summary>Copies the version's files (not its metadata) into the folder, creating it.</summary>
        public void Export(string version, string destinationFolder)
        {
            Directory.CreateDirectory(destinationFolder);
            foreach (var file in Directory.GetFiles(Path.Combine(_folder, version)).Where(f => Path.GetFileName(f) != "metadata.xml"))
            {
                File.Copy(file, Path.Combine(destinationFolder, Path.GetFileName(file)), true);
            }
        }

        public TextReader OpenMetadata(string version) => new StreamReader(Path.Combine(_folder, version, "metadata.xml"));
    }

    public class SmartApplicationVersions
    {
        private readonly string _folder;

        public SmartApplicationVersions(string folder)
        {
            _folder = folder;
        }

        /// <summary>The highest version folder name.</summary>
        public string Latest => Directory.GetDirectories(_folder).Select(Path.GetFileName)
            .OrderBy(v => Version.TryParse(v.Contains(".") ? v : v + ".0", out var parsed) ? parsed : new Version(0, 0)).Last();
    }
}
