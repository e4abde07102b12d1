using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Talrotro.Util.Api.DataTypes;
using Talrotro.OfficeTools.DataModel;

namespace Talrotro.OfficeTools.DataModel.Charts
{
    /// <summary>What every chart model of the wizard holds: the chart's name and whether it is saved to G.</summary>
    public interface IChartsModel
    {
        string ChartName { get; set; }
        bool PersistToG { get; set; }
    }

    /// <summary>The saved (or template) chart chosen on the Import path, and the workspace it came from.</summary>
    public class SavedChartsModel : IChartsModel
    {
        public SavedChartsModel()
        {
            SelectedSavedChart = new SavedChart();
            SelectedSavedWorkspace = new SavedWorkspace();
        }

        public string ChartName { get; set; }
        public bool PersistToG { get; set; }
        public SavedChart SelectedSavedChart { get; private set; }
        public SavedWorkspace SelectedSavedWorkspace { get; private set; }
    }

    /// <summary>A chart saved in G; ChartId -1 is no chart. Only an edit launch gives it a security override.</summary>
    public class SavedChart
    {
        public int ChartId { get; set; } = -1;
        public int OwnersUuid { get; set; }
        public string ChartName { get; set; }
        public string ChartType { get; set; }
        public string SecurityOverride { get; set; } = string.Empty;
        public string HideFooterText { get; set; }
        public string HideFooterDate { get; set; }
        public string AutoLinkSecurity { get; set; }
        public string ThemeOverrideOwnersUUID { get; set; }
        public string ThemeOverrideThemeID { get; set; }
    }

    public class SavedWorkspace
    {
        public string WorkspaceName { get; set; }
        public int WorkspaceId { get; set; }
        public int WorkspaceUuid { get; set; }
    }

    public enum SpreadRatio
    {
        Normal,
        Spread,
        Ratio
    }

    /// <summary>One security of a multi-security chart with the fields charted for it.</summary>
    public class MultiSecurityDefinitionItem
    {
        public MultiSecurityDefinitionItem(Security security1, IField field, SpreadRatio spreadRatio, object security2)
        {
            Security1 = security1;
            SpreadRatio = spreadRatio;
            Security2 = security2;
            Fields = new List<IField>();
            if (field != null)
                Fields.Add(field);
        }

        public Security Security1 { get; private set; }
        public object Security2 { get; private set; }
        public SpreadRatio SpreadRatio { get; private set; }
        public List<IField> Fields { get; private set; }
    }

    /// <summary>
    /// The definition items of a chart; every change raises Changed. As the field step's selected-fields model,
    /// the fields chosen there are the fields of every item.
    /// </summary>
    public class MultiSecurityDefinitionItems : IEnumerable<MultiSecurityDefinitionItem>, ISelectedFieldsModel
    {
        private readonly List<MultiSecurityDefinitionItem> _items = new List<MultiSecurityDefinitionItem>();

        public event EventHandler Changed;

        public int Count { get { return _items.Count; } }

        public MultiSecurityDefinitionItem this[int index] { get { return _items[index]; } }

        public void Add(MultiSecurityDefinitionItem item)
        {
            _items.Add(item);
            OnChanged();
        }

        public void Remove(MultiSecurityDefinitionItem item)
        {
            if (_items.Remove(item))
                OnChanged();
        }

        public void Clear()
        {
            _items.Clear();
            OnChanged();
        }

        public IField[] Fields
        {
            get { return _items.SelectMany(i => i.Fields).Distinct().ToArray(); }
        }

        public void Add(IField field)
        {
            foreach (MultiSecurityDefinitionItem item in _items.Where(i => !i.Fields.Contains(field)))
                item.Fields.Add(field);
            OnChanged();
        }

        public void Remove(IField[] fields)
        {
            foreach (MultiSecurityDefinitionItem item in _items)
                item.Fields.RemoveAll(fields.Contains);
            OnChanged();
        }

        public void Move(int sourceIndex, int targetIndex)
        {
            foreach (MultiSecurityDefinitionItem item in _items.Where(i => sourceIndex < i.Fields.Count && targetIndex < i.Fields.Count))
            {
                IField field = item.Fields[sourceIndex];
                item.Fields.RemoveAt(sourceIndex);
                item.Fields.Insert(targetIndex, field);
            }
            OnChanged();
        }

        /// <summary>Tells the listeners an item changed inside (its fields).</summary>
        public void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public IEnumerator<MultiSecurityDefinitionItem> GetEnumerator() { return _items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A chart of several securities, each with its own fields (the Create path).</summary>
    public class MultiSecurityNoSpreadRatioChartsModel : IChartsModel, ISelectedFieldsModel
    {
        IField[] ISelectedFieldsModel.Fields { get { return MultiSecurityDefinitionItems.Fields; } }
        void ISelectedFieldsModel.Add(IField field) { MultiSecurityDefinitionItems.Add(field); }
        void ISelectedFieldsModel.Remove(IField[] fields) { MultiSecurityDefinitionItems.Remove(fields); }
        void Talrotro.Util.IReorderModel.Move(int sourceIndex, int targetIndex) { MultiSecurityDefinitionItems.Move(sourceIndex, targetIndex); }

        /// <summary>
        /// The daily-and-longer periods come first and end at SEMIANNUAL; every later value is intraday, so
        /// "&gt; SEMIANNUAL", "&gt; Weekly" and "&gt; ChartPeriodType.Day2" all mean intraday.
        /// </summary>
        public enum Period
        {
            DAILY,
            WEEKLY,
            MONTHLY,
            QUARTERLY,
            YEARLY,
            SEMIANNUAL,
            TICK,
            ONE_MINUTE,
            THREE_MINUTE,
            FIVE_MINUTE,
            TEN_MINUTE,
            FIFTEEN_MINUTE,
            THIRTY_MINUTE,
            SIXTY_MINUTE,
            ONE_TWENTY_MINUTE,
            Weekly = SEMIANNUAL
        }

        public enum DataStyle
        {
            BAR,
            CANDLE,
            LINE
        }

        public MultiSecurityNoSpreadRatioChartsModel()
        {
            MultiSecurityDefinitionItems = new MultiSecurityDefinitionItems();
            ChartPeriod = Period.DAILY;
            ChartDataStyle = DataStyle.LINE;
        }

        public string ChartName { get; set; }
        public bool PersistToG { get; set; }
        public Period ChartPeriod { get; set; }
        public DataStyle ChartDataStyle { get; set; }
        public bool Normalize { get; set; }
        public MultiSecurityDefinitionItems MultiSecurityDefinitionItems { get; private set; }

        /// <summary>One chart line per field of each security.</summary>
        public int GetSecurityLinesCount()
        {
            return MultiSecurityDefinitionItems.Sum(item => item.Fields.Count);
        }
    }

    /// <summary>The intraday boundary of the field step's filter.</summary>
    public static class ChartPeriodType
    {
        public const MultiSecurityNoSpreadRatioChartsModel.Period Day2 = MultiSecurityNoSpreadRatioChartsModel.Period.SEMIANNUAL;
    }

    /// <summary>A chart of one security and one field (the single-security path, which no launch mode starts).</summary>
    public class SingleSecurityChartsModel : IChartsModel
    {
        public enum Period
        {
            OneDay,
            FiveDays,
            OneMonth,
            SixMonths,
            OneYear,
            FiveYears,
            CustomDateRange
        }

        public enum DataStyle
        {
            BAR,
            CANDLE,
            LINE
        }

        public string ChartName { get; set; }
        public bool PersistToG { get; set; }
        public Security Security { get; set; }
        public IField Field { get; set; }
        public Period ChartPeriod { get; set; } = Period.OneYear;
        public DataStyle ChartDataStyle { get; set; } = DataStyle.LINE;
        public bool Normalize { get; set; }
        public string SecurityLinkedCellRange { get; set; }
    }

    /// <summary>A spread or ratio of two securities (the two-security path, which no launch mode starts).</summary>
    public class TwoSecuritySpreadRatioChartsModel : IChartsModel, ISelectedFieldsModel
    {
        IField[] ISelectedFieldsModel.Fields { get { return MultiSecurityDefinitionItems.Fields; } }
        void ISelectedFieldsModel.Add(IField field) { MultiSecurityDefinitionItems.Add(field); }
        void ISelectedFieldsModel.Remove(IField[] fields) { MultiSecurityDefinitionItems.Remove(fields); }
        void Talrotro.Util.IReorderModel.Move(int sourceIndex, int targetIndex) { MultiSecurityDefinitionItems.Move(sourceIndex, targetIndex); }

        public TwoSecuritySpreadRatioChartsModel()
        {
            MultiSecurityDefinitionItems = new MultiSecurityDefinitionItems();
        }

        public string ChartName { get; set; }
        public bool PersistToG { get; set; }
        public MultiSecurityDefinitionItems MultiSecurityDefinitionItems { get; private set; }
    }
}
