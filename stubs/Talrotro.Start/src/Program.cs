// Stands in for the hosts that start the tools: the terminal's UI host ("SmartClient") and Excel with the
// product's add-in. `mono Talrotro.Start.exe <Tool> [key=value ...]` starts one tool with those parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Talrotro.Start
{
    static class Program
    {
        /// <summary>One line per tool: its name and its start code (src/Tools/&lt;Tool&gt;.cs), which returns the host window.</summary>
        static readonly Dictionary<string, Func<IDictionary<string, string>, Form>> Tools =
            new Dictionary<string, Func<IDictionary<string, string>, Form>>(StringComparer.OrdinalIgnoreCase)
        {
            { "ChartWizard", ChartWizardTool.Start },
            { "BulkChartSharing", ChartWizardTool.StartSharing },
            { "FieldsSearchTool", FieldsSearchTool.Start },
            { "NavigationPane", NavigationPane.Start },
            { "ExpressData", ExpressData.Start },
            { "SmartTagOptions", SmartTagOptions.Start },
            { "TemplateOpen", TemplateOpenTool.Start },
            { "DerivativeTemplateOpen", TemplateOpenTool.StartDerivatives },
        };

        [STAThread]
        static int Main(string[] args)
        {
            Func<IDictionary<string, string>, Form> start;
            if (args.Length == 0 || !Tools.TryGetValue(args[0], out start))
            {
                Console.Error.WriteLine("usage: Talrotro.Start.exe <Tool> [key=value ...]");
                Console.Error.WriteLine("tools: " + string.Join(" ", Tools.Keys.OrderBy(k => k)));
                return 1;
            }
            Application.EnableVisualStyles();
            Form window = start(Pairs(args.Skip(1)));
            // A command that only prints opens no window.
            if (window != null)
                Application.Run(window);
            return 0;
        }

        /// <summary>"key=value" words as a dictionary; a word without "=" is a key with an empty value.</summary>
        public static Dictionary<string, string> Pairs(IEnumerable<string> words)
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            foreach (string word in words)
            {
                int equals = word.IndexOf('=');
                if (equals < 0)
                    pairs[word] = "";
                else
                    pairs[word.Substring(0, equals)] = word.Substring(equals + 1);
            }
            return pairs;
        }
    }
}
