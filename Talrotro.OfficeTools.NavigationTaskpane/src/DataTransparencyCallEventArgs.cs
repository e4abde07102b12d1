using System;

namespace Talrotro.OfficeTools.NavigationTaskpane
{
    /// <summary>
    /// A request from the navigation pane to show where a value comes from.
    /// </summary>
    public class DataTransparencyCallEventArgs : EventArgs
    {
        public DataTransparencyCallEventArgs(string bdhFormula, string fiscalPeriod, string value)
        {
            BDHFormula = bdhFormula;
            FiscalPeriod = fiscalPeriod;
            Value = value;
        }

        public string BDHFormula { get; private set; }

        public string FiscalPeriod { get; private set; }

        public string Value { get; private set; }
    }
}
