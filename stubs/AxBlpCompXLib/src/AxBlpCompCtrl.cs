// Stands in for the terminal's chart ActiveX control (AxBlpCompXLib.AxBlpCompCtrl), a renderer these machines lack:
// it draws a plain placeholder naming the component, keeps the properties it is given and answers them back, and
// raises ComponentCreated and MethodInvoked as the control does. A G chart it is asked to show (chart_number, when
// created or later) is read from the terminal's chart store (TALROTRO_CHART_STORE, else charts.xml beside this
// assembly), as the control loads it from the terminal: its securities, fields, periodicity, dates and title.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AxBlpCompXLib
{
    public class _IBlpCompCtrlEvents_MethodInvokedEvent
    {
        public _IBlpCompCtrlEvents_MethodInvokedEvent(string name, object returnValue)
        {
            this.name = name;
            this.returnValue = returnValue;
        }

        public string name;
        public object returnValue;
    }

    public delegate void _IBlpCompCtrlEvents_MethodInvokedEventHandler(object sender, _IBlpCompCtrlEvents_MethodInvokedEvent e);

    public class AxBlpCompCtrl : Control, ISupportInitialize
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        private string _componentType;

        public AxBlpCompCtrl()
        {
            BackColor = Color.Black;
            ForeColor = Color.Orange;
        }

        public event EventHandler ComponentCreated;
        public event EventHandler DeleteComponent;
        public event _IBlpCompCtrlEvents_MethodInvokedEventHandler MethodInvoked;

        /// <summary>The ActiveX persisted state; nothing reads it here.</summary>
        public AxHost.State OcxState { get; set; }

        public int FreezeComponent { get; set; }

        /// <summary>
        /// Setting it switches the component; as with the control, ComponentCreated comes from the message loop, after
        /// the properties the caller sets next.
        /// </summary>
        public string ComponentType
        {
            get { return _componentType; }
            set
            {
                _componentType = value;
                if (IsHandleCreated)
                    BeginInvoke((MethodInvoker)Created);
                else
                    Created();
            }
        }

        /// <summary>properties: name, value, name, value...</summary>
        public void CreateComponentWithProperties(string componentType, object properties)
        {
            _componentType = componentType;
            _properties.Clear();
            Store(properties);
            Created();
        }

        public void SetProperties(object properties)
        {
            Store(properties);
            Invalidate();
        }

        public void SetProperty(string name, object value)
        {
            _properties[name] = value;
            Invalidate();
        }

        /// <summary>A property the control was never given answers null.</summary>
        public object GetProperty(string name)
        {
            object value;
            return _properties.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// applyGTheme (uuid, id) keeps the theme; GetCurrentTheme answers it (theme_id, owner_id; none while no theme
        /// was applied); getChartTitle answers the chart_title property. The answer comes as MethodInvoked.
        /// </summary>
        public void InvokeMethod(string name, object args)
        {
            object answer = null;
            switch (name)
            {
                case "applyGTheme":
                    int[] theme = ((System.Collections.IEnumerable)args).Cast<object>().Select(Convert.ToInt32).ToArray();
                    _properties["owner_id"] = theme[0];
                    _properties["theme_id"] = theme[1];
                    Invalidate();
                    break;
                case "GetCurrentTheme":
                    Scripting.Dictionary current = new Scripting.Dictionary();
                    foreach (string key in new[] { "theme_id", "owner_id" }.Where(_properties.ContainsKey))
                    {
                        object k = key, v = _properties[key];
                        current.Add(ref k, ref v);
                    }
                    answer = current;
                    break;
                case "getChartTitle":
                    answer = GetProperty("chart_title");
                    break;
            }
            _IBlpCompCtrlEvents_MethodInvokedEventHandler handler = MethodInvoked;
            if (handler != null)
                handler(this, new _IBlpCompCtrlEvents_MethodInvokedEvent(name, answer));
        }

        public void Disconnect()
        {
            _componentType = null;
            _properties.Clear();
            EventHandler handler = DeleteComponent;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void BeginInit() { }

        public void EndInit() { }

        /// <summary>Keeps the pairs; a chart number among them loads that chart, on creation or later.</summary>
        private void Store(object properties)
        {
            object[] pairs = properties as object[] ?? new object[0];
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                _properties[Convert.ToString(pairs[i])] = pairs[i + 1];
                if (Convert.ToString(pairs[i]) == "chart_number")
                    LoadChart(pairs[i + 1]);
            }
        }

        private void LoadChart(object chartNumber)
        {
            string path = Environment.GetEnvironmentVariable("TALROTRO_CHART_STORE");
            if (string.IsNullOrEmpty(path))
                path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(AxBlpCompCtrl).Assembly.Location), "charts.xml");
            if (chartNumber == null || !System.IO.File.Exists(path))
                return;
            XElement chart = XDocument.Load(path).Root.Elements("chart").FirstOrDefault(c => (string)c.Attribute("id") == Convert.ToString(chartNumber));
            if (chart == null)
                return;
            Func<string, object[]> list = name => ((string)chart.Attribute(name) ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            _properties["securities"] = list("securities");
            _properties["security_fields"] = list("fields");
            _properties["periodicity"] = (int?)chart.Attribute("periodicity") ?? 0;
            _properties["start_date"] = (DateTime?)chart.Attribute("start");
            _properties["end_date"] = (DateTime?)chart.Attribute("end");
            _properties["chart_title"] = (string)chart.Attribute("title");
        }

        private void Created()
        {
            Invalidate();
            EventHandler handler = ComponentCreated;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            string text = _componentType == null ? "(no chart)" : _componentType + "\n" +
                string.Join("\n", _properties.Select(p => p.Key + " = " + Show(p.Value)));
            using (Brush brush = new SolidBrush(ForeColor))
                e.Graphics.DrawString(text, Font, brush, new RectangleF(4, 4, Width - 8, Height - 8));
        }

        private static string Show(object value)
        {
            System.Collections.IEnumerable list = value as System.Collections.IEnumerable;
            return list != null && !(value is string) ? string.Join(", ", list.Cast<object>()) : Convert.ToString(value);
        }
    }
}
