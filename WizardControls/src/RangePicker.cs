using System;
using System.Windows.Forms;
using Talrotro.OfficeTools.UIProcess;

namespace WizardControls
{
	/// <summary>
	/// Marks a page that holds range pickers.
	/// </summary>
	public interface IRangePicker
	{
	}

	/// <summary>
	/// Ties a range picker to the wizard controller and the view it is on.
	/// </summary>
	public class DataWizardRangeSelector
	{
		public DataWizardRangeSelector(RangeController controller, string viewName)
		{
			Controller = controller;
			ViewName = viewName;
		}

		public RangeController Controller { get; private set; }

		public string ViewName { get; private set; }
	}

	/// <summary>
	/// A box holding a spreadsheet range address, which can also serve as the editing control of a
	/// grid cell.
	/// </summary>
	public class RangePicker : UserControl
	{
		public delegate void ValueChangedHandler(object sender, EventArgs e);

		public event ValueChangedHandler ValueChanged;

		private readonly TextBox _rangeText = new TextBox();
		private DataWizardRangeSelector _selector;
		private WizardErrorProvider _errorProvider;

		public RangePicker()
		{
			_rangeText.Dock = DockStyle.Fill;
			_rangeText.TextChanged += delegate
			{
				EditingControlValueChanged = true;
				if (ValueChanged != null)
				{
					ValueChanged(this, EventArgs.Empty);
				}
			};
			Controls.Add(_rangeText);
			Height = _rangeText.Height;
		}

		public string Range
		{
			get { return _rangeText.Text; }
			set { _rangeText.Text = value; }
		}

		/// <summary>
		/// The picker that listens takes the range the user selects in the sheet.
		/// </summary>
		public bool Listen { get; set; }

		public DataGridView EditingControlDataGridView { get; set; }

		public object EditingControlFormattedValue
		{
			get { return Range; }
			set { Range = Convert.ToString(value); }
		}

		public int EditingControlRowIndex { get; set; }

		public bool EditingControlValueChanged { get; set; }

		public void Init(DataWizardRangeSelector selector, Control owner, Control parent, WizardErrorProvider errorProvider)
		{
			_selector = selector;
			_errorProvider = errorProvider;
		}

		public void Init(string range)
		{
			Range = range;
			EditingControlValueChanged = false;
		}
	}
}
