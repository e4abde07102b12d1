// Stands in for the terminal's chart service (//blp/gexcelsv) behind the Talrotrolp.Blpapi session: it answers
// from a store of saved charts, tags, themes and workspaces in an XML file (TALROTRO_CHART_STORE, else charts.xml
// beside this assembly) and writes deletions and shares back to that file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Talrotrolp.Blpapi
{
    internal class ChartStore
    {
        public const string ServiceName = "//blp/gexcelsv";

        /// <summary>The operations and the elements each request may carry.</summary>
        public static readonly Dictionary<string, string[]> Operations = new Dictionary<string, string[]>
        {
            { "ListChartsRequest", new[] { "includedTypes", "workspaceId", "workspaceUuid" } },
            { "ListThemesRequest", new string[0] },
            { "ListWorkspacesRequest", new string[0] },
            { "DeleteChartRequest", new[] { "chartId" } },
            { "ShareChartsRequest", new[] { "chartIds", "recipients" } },
        };

        private static readonly object FileLock = new object();
        private readonly string _path;
        private readonly XDocument _doc;

        private ChartStore(string path)
        {
            _path = path;
            _doc = XDocument.Load(path);
        }

        public static string StorePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("TALROTRO_CHART_STORE");
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Path.GetDirectoryName(typeof(ChartStore).Assembly.Location), "charts.xml")
                    : path;
            }
        }

        public static ChartStore Open()
        {
            lock (FileLock) return new ChartStore(StorePath);
        }

        public Element Answer(Request request)
        {
            Element input = request.AsElement;
            switch (request.Operation)
            {
                case "ListChartsRequest": return ListCharts(input);
                case "ListThemesRequest": return ListThemes();
                case "ListWorkspacesRequest": return ListWorkspaces();
                case "DeleteChartRequest": return DeleteChart(input);
                default: return ShareCharts(input);
            }
        }

        /// <summary>The charts of the included types (of the workspace, when one is given), with all tags.</summary>
        private Element ListCharts(Element input)
        {
            HashSet<string> types = new HashSet<string>(input.ValuesOf("includedTypes").Select(Convert.ToString));
            string workspace = string.Join("_", input.ValuesOf("workspaceUuid").Concat(input.ValuesOf("workspaceId")).Select(Convert.ToString));
            Element reply = new Element("ListChartsResponse");
            reply.Add("tags", _doc.Root.Elements("tag").Select(t =>
            {
                Element tag = new Element("tag");
                tag.Add("id", Int(t, "id"));
                tag.Add("name", (string)t.Attribute("name"));
                tag.Add("visible", (bool?)t.Attribute("visible") ?? true);
                return (object)tag;
            }).ToArray());
            reply.Add("charts", _doc.Root.Elements("chart")
                .Where(c => types.Count == 0 || types.Contains((string)c.Attribute("type")))
                .Where(c => workspace == "" || (string)c.Attribute("workspace") == workspace)
                .Select(c =>
                {
                    Element chart = new Element("chart");
                    chart.Add("id", Int(c, "id"));
                    chart.Add("title", (string)c.Attribute("title"));
                    chart.Add("type", (string)c.Attribute("type"));
                    chart.Add("dateAccessed", Int(c, "dateAccessed"));
                    chart.Add("shortcut", (string)c.Attribute("shortcut") ?? "");
                    chart.Add("chartUuid", Int(c, "chartUuid"));
                    chart.Add("tagIds", Words(c, "tags").Select(w => (object)int.Parse(w)).ToArray());
                    return (object)chart;
                }).ToArray());
            return reply;
        }

        private Element ListThemes()
        {
            Element reply = new Element("ListThemesResponse");
            reply.Add("themes", _doc.Root.Elements("theme").Select(t => (object)Theme("theme", t)).ToArray());
            XElement standard = _doc.Root.Element("defaultTheme");
            if (standard != null)
                reply.Add(Theme("defaultTheme", standard));
            return reply;
        }

        private static Element Theme(string name, XElement t)
        {
            Element theme = new Element(name);
            theme.Add("uuid", Int(t, "uuid"));
            theme.Add("id", Int(t, "id"));
            theme.Add("name", (string)t.Attribute("name"));
            theme.Add("source", (string)t.Attribute("source"));
            return theme;
        }

        private Element ListWorkspaces()
        {
            Element reply = new Element("ListWorkspacesResponse");
            reply.Add("workspaces", _doc.Root.Elements("workspace").Select(w =>
            {
                Element workspace = new Element("workspace");
                foreach (string attribute in new[] { "workspaceUuid", "workspaceId", "shortcut", "membershipType", "name" })
                    workspace.Add(attribute, (string)w.Attribute(attribute) ?? "");
                return (object)workspace;
            }).ToArray());
            return reply;
        }

        /// <summary>Removes the chart from the store file; an unknown id is an error.</summary>
        private Element DeleteChart(Element input)
        {
            int id = Convert.ToInt32(input.ValuesOf("chartId").FirstOrDefault() ?? -1);
            XElement chart = _doc.Root.Elements("chart").FirstOrDefault(c => Int(c, "id") == id);
            if (chart == null)
                throw new KeyNotFoundException("No chart " + id);
            chart.Remove();
            Save();
            Element reply = new Element("DeleteChartResponse");
            reply.Add("chartId", id);
            return reply;
        }

        /// <summary>Adds the recipients to each chart's sharedWith list; answers the ids shared.</summary>
        private Element ShareCharts(Element input)
        {
            string[] recipients = input.ValuesOf("recipients").Select(Convert.ToString).ToArray();
            List<object> shared = new List<object>();
            foreach (int id in input.ValuesOf("chartIds").Select(Convert.ToInt32))
            {
                XElement chart = _doc.Root.Elements("chart").FirstOrDefault(c => Int(c, "id") == id);
                if (chart == null)
                    throw new KeyNotFoundException("No chart " + id);
                chart.SetAttributeValue("sharedWith", string.Join(" ", Words(chart, "sharedWith").Union(recipients)));
                shared.Add(id);
            }
            Save();
            Element reply = new Element("ShareChartsResponse");
            reply.Add("chartIds", shared.ToArray());
            return reply;
        }

        private void Save()
        {
            lock (FileLock) _doc.Save(_path);
        }

        private static int Int(XElement e, string attribute)
        {
            return (int?)e.Attribute(attribute) ?? 0;
        }

        private static string[] Words(XElement e, string attribute)
        {
            return ((string)e.Attribute(attribute) ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
