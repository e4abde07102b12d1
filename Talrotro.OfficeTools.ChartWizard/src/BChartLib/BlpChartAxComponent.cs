using System;
using System.Threading;
using AxBlpCompXLib;

namespace Talrotro.OfficeTools.BChartLib
{
    public delegate void ChartEventHandler(object sender, EventArgs e);

    public class BlpChartCallbackArgs : EventArgs
    {
        public BlpChartCallbackArgs(object value) { Value = value; }

        public object Value { get; private set; }
    }

    /// <summary>
    /// The hosted-mode chart: drives the chart control by property names (Securities, Fields, Periodicity,
    /// StartDate, EndDate, Title, Theme) and creates G charts synchronously.
    /// </summary>
    public class BlpChartAxComponent
    {
        private readonly AxBlpCompCtrl _control;
        private readonly ManualResetEvent _created = new ManualResetEvent(false);

        public BlpChartAxComponent(AxBlpCompCtrl control)
        {
            _control = control;
            _control.ComponentCreated += delegate
            {
                _created.Set();
                ChartEventHandler handler = ComponentCreated;
                if (handler != null) handler(this, EventArgs.Empty);
            };
        }

        public event ChartEventHandler ComponentCreated;

        public int Freeze
        {
            get { return _control.FreezeComponent; }
            set { OnControl(() => _control.FreezeComponent = value); }
        }

        /// <summary>Loads the G chart of the properties (chart_number, owners_uuid...) without waiting.</summary>
        public void LoadGChart(object properties, int timeoutMs)
        {
            OnControl(() => _control.CreateComponentWithProperties("TalrotroGChart", properties));
        }

        /// <summary>Creates the G chart and waits (up to timeoutMs) until the control reports it created.</summary>
        public bool CreateSync(object properties, int timeoutMs)
        {
            _created.Reset();
            OnControl(() => _control.CreateComponentWithProperties("TalrotroGChart", properties));
            return _created.WaitOne(timeoutMs);
        }

        public object GetProperty(string name)
        {
            object value = null;
            OnControl(() => value = _control.GetProperty(name));
            return value;
        }

        public void SetProperty(string name, object value)
        {
            OnControl(() => _control.SetProperty(name, value));
        }

        public void SetProperties(object properties)
        {
            OnControl(() => _control.SetProperties(properties));
        }

        private void OnControl(Action action)
        {
            if (_control.InvokeRequired)
                _control.Invoke(action);
            else
                action();
        }
    }
}
