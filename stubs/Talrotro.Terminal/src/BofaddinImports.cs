// Stand-in for the terminal's native add-in API (bofaddin), which these machines lack. Its values come from an
// INI file that the setting TALROTRO_TERMINAL_INI names (sections of the API registry, plus [Terminal] with
// Language and PublicProxy); help and terminal commands are logged and kept in Calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace Talrotro.Util
{
    public static class BofaddinImports
    {
        /// <summary>What was sent to the terminal (help topics, commands), oldest first.</summary>
        public static readonly List<string> Calls = new List<string>();

        public static string GetApiRegValue(string section, string key)
        {
            string value;
            return Read().TryGetValue(section.ToUpperInvariant() + "/" + key.ToUpperInvariant(), out value) ? value : null;
        }

        public static bool GetTerminalLanguage(out string language)
        {
            language = GetApiRegValue("Terminal", "Language");
            return !string.IsNullOrEmpty(language);
        }

        public static bool GetPublicProxyHostNameAndPort(out string proxyHostNameAndPort)
        {
            proxyHostNameAndPort = GetApiRegValue("Terminal", "PublicProxy");
            return !string.IsNullOrEmpty(proxyHostNameAndPort);
        }

        public static void OFCUI_ShowHelp(string helpKeyword)
        {
            Record("help " + helpKeyword);
        }

        public static void OFCUI_HelpHelp()
        {
            Record("helphelp");
        }

        public static void SendTerminalCommandInterop(string command, int panel)
        {
            Record("command " + panel + " " + command);
        }

        private static void Record(string call)
        {
            lock (Calls) Calls.Add(call);
            Console.WriteLine("terminal: " + call);
        }

        private static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            string path = Environment.GetEnvironmentVariable("TALROTRO_TERMINAL_INI");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return values;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim().ToUpperInvariant();
                else if (line.Contains("=") && !line.StartsWith(";"))
                {
                    int eq = line.IndexOf('=');
                    values[section + "/" + line.Substring(0, eq).Trim().ToUpperInvariant()] = line.Substring(eq + 1).Trim();
                }
            }
            return values;
        }
    }
}
