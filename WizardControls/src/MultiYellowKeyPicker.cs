using System;
using System.Collections;
using System.Windows.Forms;

namespace WizardControls
{
	public delegate void FieldTypeUpdatedEvent(object sender, EventArgs e);

	public delegate void MarketSectorsUpdatedEvent(object sender, EventArgs e);

	/// <summary>
	/// Two check lists, the field types and the markets (yellow keys) a search is limited to. Each
	/// list is checked in full when it is (re)loaded; a change of a check raises the list's event.
	/// </summary>
	public class MultiYellowKeyPicker : UserControl
	{
		public event FieldTypeUpdatedEvent FieldTypeUpdated;

		public event MarketSectorsUpdatedEvent MarketSectorsUpdated;

		private readonly CheckedListBox _fieldTypes = new CheckedListBox();
		private readonly CheckedListBox _yellowKeys = new CheckedListBox();
		private SortedList _availableFieldTypes = new SortedList();
		private SortedList _availableYellowKeys = new SortedList();
		private bool _loading;

		public MultiYellowKeyPicker()
		{
			GroupBox markets = Group("Markets", _yellowKeys);
			GroupBox types = Group("Field Types", _fieldTypes);
			types.Dock = DockStyle.Top;
			types.Height = 96;
			Controls.Add(markets);
			Controls.Add(types);
			_fieldTypes.ItemCheck += delegate { Changed(FieldTypeUpdated); };
			_yellowKeys.ItemCheck += delegate { Changed(MarketSectorsUpdated); };
		}

		public SortedList AvailableFieldTypes
		{
			set { _availableFieldTypes = value ?? new SortedList(); Load(_fieldTypes, _availableFieldTypes); }
		}

		public SortedList AvailableYellowKeys
		{
			set { _availableYellowKeys = value ?? new SortedList(); Load(_yellowKeys, _availableYellowKeys); }
		}

		/// <summary>
		/// The checked field types (key and value as given); with none checked, the single key
		/// "None".
		/// </summary>
		public SortedList CheckedFieldTypes
		{
			get { return Checked(_fieldTypes, _availableFieldTypes); }
		}

		/// <summary>
		/// Replaces the lists when they differ from the ones shown; returns whether they did.
		/// </summary>
		public bool SetAvailYellowKeysFieldTypesIfDiff(SortedList contentFilter, SortedList yellowKeys)
		{
			if (SameKeys(_availableFieldTypes, contentFilter) && SameKeys(_availableYellowKeys, yellowKeys))
			{
				return false;
			}
			AvailableFieldTypes = contentFilter;
			AvailableYellowKeys = yellowKeys;
			return true;
		}

		public void ResetFilters()
		{
			Load(_fieldTypes, _availableFieldTypes);
			Load(_yellowKeys, _availableYellowKeys);
		}

		private static GroupBox Group(string text, CheckedListBox list)
		{
			GroupBox box = new GroupBox { Text = text, Dock = DockStyle.Fill };
			list.Dock = DockStyle.Fill;
			list.CheckOnClick = true;
			list.BorderStyle = BorderStyle.None;
			box.Controls.Add(list);
			return box;
		}

		private void Load(CheckedListBox list, SortedList items)
		{
			_loading = true;
			list.Items.Clear();
			foreach (DictionaryEntry entry in items)
			{
				list.Items.Add(entry.Key, true);
			}
			_loading = false;
		}

		private void Changed(Delegate handler)
		{
			if (_loading || handler == null)
			{
				return;
			}
			// ItemCheck comes before the check changes: raise the event once it has.
			BeginInvokeIfCreated(() => handler.DynamicInvoke(this, EventArgs.Empty));
		}

		private void BeginInvokeIfCreated(Action action)
		{
			if (IsHandleCreated)
			{
				BeginInvoke(action);
			}
			else
			{
				action();
			}
		}

		private static SortedList Checked(CheckedListBox list, SortedList available)
		{
			SortedList result = new SortedList();
			foreach (object key in list.CheckedItems)
			{
				result.Add(key, available[key]);
			}
			if (result.Count == 0)
			{
				result.Add("None", "None");
			}
			return result;
		}

		private static bool SameKeys(SortedList a, SortedList b)
		{
			b = b ?? new SortedList();
			if (a.Count != b.Count)
			{
				return false;
			}
			foreach (object key in a.Keys)
			{
				if (!b.ContainsKey(key))
				{
					return false;
				}
			}
			return true;
		}
	}
}
