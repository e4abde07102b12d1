// Does the Excel-side CLR host's part for the fields search tool (Talrotro.OfficeTools.TSFieldsSearchTool): creates the tool, hands it
// its parameters, owner window and client, shows it, and lays out on a text sheet what the tool sends
// on Apply (printed on stdout), answering with the range it filled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Talrotro.OfficeTools.CLRHost;

namespace Talrotro.Start
{
    static class FieldsSearchTool
    {
        /// <summary>Parameters: cell=&lt;top-left cell of the layout&gt; (default A1).</summary>
        public static Form Start(IDictionary<string, string> parameters)
        {
            var config = new NLog.Config.LoggingConfiguration();
            config.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, new NLog.Targets.ConsoleTarget("console") { Layout = "${logger:shortName=true}: ${message}" }, "Talrotro.Api.FieldsProxy.*");
            NLog.LogManager.Configuration = config;

            string cell;
            var tool = new Talrotro.OfficeTools.TSFieldsSearchTool.FieldsSearchTool();
            tool.Attach(new ExcelClient(parameters.TryGetValue("cell", out cell) ? cell : "A1"), parameters.Select(p => p.Key + "=" + p.Value).ToArray(), IntPtr.Zero);
            tool.ShowTool();
            return tool;
        }

        /// <summary>The Excel side: "Horizontal"/"Vertical" then the mnemonics, written from the top-left cell.</summary>
        public sealed class ExcelClient : IToolClient
        {
            private readonly int _column, _row;

            public ExcelClient(string topLeft)
            {
                string letters = new string(topLeft.TakeWhile(char.IsLetter).ToArray()).ToUpperInvariant();
                _column = letters.Aggregate(0, (n, c) => n * 26 + (c - 'A' + 1));
                _row = int.Parse(topLeft.Substring(letters.Length));
            }

            public void AsyncInvokeAction(IAsyncInvokeReturn callback, string[] parameters)
            {
                bool horizontal = parameters[0] == "Horizontal";
                var cells = new List<string>();
                for (int i = 1; i < parameters.Length; i++)
                {
                    cells.Add(Address(horizontal ? _column + i - 1 : _column, horizontal ? _row : _row + i - 1) + "=" + parameters[i]);
                }
                Console.WriteLine("Excel <- " + string.Join(" ", parameters));
                Console.WriteLine("Excel sheet: " + string.Join(" ", cells));
                string range = cells.First().Split('=')[0] + ":" + cells.Last().Split('=')[0];
                callback.AsyncInvokeActionReturned(new[] { range });
            }

            private static string Address(int column, int row)
            {
                string letters = "";
                for (; column > 0; column = (column - 1) / 26)
                {
                    letters = (char)('A' + (column - 1) % 26) + letters;
                }
                return letters + row;
            }
        }
    }
}
