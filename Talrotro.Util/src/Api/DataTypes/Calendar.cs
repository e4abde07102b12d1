/*
 * Provides a calendar value type keyed by a two-character code, plus a process-wide table that
 * loads calendars from a comma-separated file, plus designer helpers. CalendarTable keeps one
 * shared instance whose synchronized hashtable maps each code to a Calendar. LoadedInstance fills
 * that table from the file whenever it is empty. The code-based Calendar constructors and the
 * calendarCode setter look codes up through LoadedInstance, so an unknown code throws
 * ArgumentException. CalendarTypeConverter lets a designer emit a constructor call or show the
 * code as text, and CalendarcountryCodeConverter offers the sorted codes as a fixed list. ReadOnly
 * wraps a table so that reads pass through and loading is refused.
 */
#region Namespace Inclusions

using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Xml;
using System.Collections;
using System.IO;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Security.Permissions;

#endregion

namespace Talrotro.Util.Api.DataTypes
{
	#region Designtime Helpers

	/// <summary>
	/// Adds InstanceDescriptor as a target so design-time serialization can rebuild a Calendar
	/// through its two-string constructor.
	/// </summary>
	sealed internal class CalendarTypeConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if(destinationType == typeof(InstanceDescriptor)) 
			{
				return true;
			}

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if(value is Calendar) 
			{
				if(destinationType == typeof(string)) 
				{
					return ((Calendar)value).calendarCode;
				}
				else if(destinationType == typeof(InstanceDescriptor)) 
				{
					// The argument array below must follow this constructor's parameter order:
					// name first, then code.
					ConstructorInfo ci = typeof(Calendar).GetConstructor(new Type[]{typeof(string), typeof(string)});
					Calendar inst = (Calendar)value;
					return new InstanceDescriptor(ci, new object[]{inst.countryName, inst.calendarCode});
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// Offers the loaded calendar codes as the only allowed values, since Exclusive returns true.
	/// </summary>
	sealed internal class CalendarcountryCodeConverter : StringConverter
	{
		private TypeConverter.StandardValuesCollection _relations;

		public CalendarcountryCodeConverter()
		{
			// The codes are captured once, so codes loaded later are not offered. Building this
			// converter triggers LoadedInstance and can throw if the calendar file cannot be
			// found.
			_relations = new TypeConverter.StandardValuesCollection(CalendarTable.LoadedInstance.GetCalendarCodes());
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return _relations;
		}
	}

	#endregion
	[DesignTimeVisible(false)]
	[TypeConverter(typeof(CalendarTypeConverter))]
	public sealed class Calendar
	{
		private string _countryName;
		/// <summary>
		/// Holds the calendar code, despite its name.
		/// </summary>
		private string _countryCode;

		/// <summary>
		/// Built directly from empty strings, so it needs no loaded table and is not one of its
		/// entries.
		/// </summary>
		public static readonly Calendar Default = new Calendar(String.Empty, String.Empty);

		/// <summary>
		/// Stores the values as given without consulting the table; LoadCalendarFile builds entries
		/// this way.
		/// </summary>
		public Calendar(string countryName, string calendarCode)
		{
			_countryName = countryName;
			_countryCode = calendarCode;
		}

		/// <summary>
		/// Initialize from given calendar code.
		/// </summary>
		public Calendar(string calendarCode)
		{
			//	 This will throw if bad
			Calendar cal = CalendarTable.LoadedInstance[calendarCode];
			_countryName = cal.countryName;
			_countryCode = cal.calendarCode;
		}

		/// <summary>
		/// Initialize from given calendar code and choose
		/// whether validation is lazy.
		/// </summary>
		/// <param name="calendarCode">The given Calendar code, e.g., "US"</param>
		/// <param name="lazyValidation">If <c>true</c> the Calendar codes
		/// processing does not utilize i18n and treats upper and lower case
		/// equally; otherwise uses i18n and is case-seneitive.</param>
		public Calendar(string calendarCode, bool lazyValidation)
		{
			// With lazyValidation the exact code is tried first. On any failure the code is
			// upper-cased with the invariant culture and tried once more, so "us" finds "US". A
			// second miss throws ArgumentException, and a null code ends in a
			// NullReferenceException from ToUpper.
			Calendar cal;
			if (lazyValidation)
			{
				try
				{
					cal = CalendarTable.LoadedInstance[calendarCode];
				}
				catch   // First attempt failed,
					{   //  try converting to upper
					String calendarCodeUpper = calendarCode.ToUpper(CultureInfo.InvariantCulture);
					cal = CalendarTable.LoadedInstance[calendarCodeUpper];
				}
			}
			else
			{
				cal = CalendarTable.LoadedInstance[calendarCode];
			}

			//	 This will throw if bad code
			_countryName = cal.countryName;
			_countryCode = cal.calendarCode;
		}

		/// <summary>
		/// Maps a null name to the empty string, so callers and XML output never see null;
		/// calendarCode does the same.
		/// </summary>
		public string countryName
		{
			get
			{
				if (_countryName == null)
				{
					return String.Empty;
				}

				return _countryName;
			}
		}

		[TypeConverter(typeof(CalendarcountryCodeConverter))]
		[RefreshProperties(RefreshProperties.All)]
		public string calendarCode
		{
			get
			{
				if (_countryCode == null)
				{
					return String.Empty;
				}

				return _countryCode;
			}

			// Copies both name and code from the table entry, so the two stay in step. An unknown
			// code throws before either field changes.
			set
			{
				Calendar cal = CalendarTable.LoadedInstance[value];   //	 This will throw if bad code

				_countryName = cal.countryName;
				_countryCode = cal.calendarCode;
			}
		}

		public override string ToString()
		{
			return calendarCode;
		}

		/// <summary>
		/// Writes one Calendar element with code and name attributes; because the getters map null
		/// to empty, the attributes are always present.
		/// </summary>
		public void SerializeToXml(XmlTextWriter writer)
		{
			writer.WriteStartElement("Calendar");
			writer.WriteAttributeString("code", calendarCode);
			writer.WriteAttributeString("name", countryName);
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Represents the collection of all Talrotro FX Calendars. Can be used as a 
	/// dictionary to lookup individual Calendars using the Calendar code as the key.
	/// </summary>
	/// <example>
	///    Calendar theCalendar = CalendarTable.Instance["BR"];
	/// </example>    
	public class CalendarTable : IEnumerable
	{
		/// <summary>
		/// The shared table is created empty when the type initializes and is filled only by
		/// LoadCalendar or LoadedInstance.
		/// </summary>
		private static CalendarTable _this = new CalendarTable();
		/// <summary>
		/// A synchronized wrapper. Reads that take several steps still lock SyncRoot, so the count
		/// and the enumeration see the same set of entries.
		/// </summary>
		private Hashtable _ccyBycountryCode;
		/// <summary>
		/// Serializes the empty check and the load in LoadedInstance, so concurrent first callers
		/// load the file once.
		/// </summary>
		private Object _lockobj;

		/// <summary>
		/// Internal constructor creates an empty Calendar table.
		/// Not to be called by clients.
		/// </summary>
		internal CalendarTable()
		{
			_lockobj = new Object();
			_ccyBycountryCode = Hashtable.Synchronized(new Hashtable());
		}

		/// <summary>
		/// A thread-safe, read-only CalendarTable.
		/// NOTE: This does not call LoadCalendar; the singleton must be loaded via Instance.LoadCalendar()
		/// </summary>
		public static CalendarTable Instance
		{
			get { return _this; }
		}

		public static CalendarTable LoadedInstance
		{
			get
			{
				lock (_this._lockobj)
				{
					// An empty table triggers a load, so a file that yields no valid rows is read
					// again on every access.
					if (_this._ccyBycountryCode.Count == 0)
					{
						_this.LoadCalendar();
					}
				}

				return _this;
			}
		}

		public virtual void LoadCalendar()
		{

			// Builds the file path from the RegistrySettings.ActivexPathName value: the parent of
			// that path's directory, then DAPI and cdrlist.tbl. For example, C:\a\b\x.dll resolves
			// to C:\a\DAPI\cdrlist.tbl.
			var activexPathName = RegistrySettings.ActivexPathName.Value;
			if (String.IsNullOrEmpty(activexPathName))
			{
				// A missing or empty setting throws FileNotFoundException before any path work is
				// done.
				throw new FileNotFoundException("Unable to find ActiveX registry key required to open Calendar table.");
			}

			string calendarFile = Path.Combine(Directory.GetParent(activexPathName).Parent.FullName, "DAPI", "cdrlist.tbl");

			if (!File.Exists(calendarFile))
				throw new FileNotFoundException(String.Format("Unable to find Calendar file: {0}", calendarFile));

			LoadCalendarFile(calendarFile);
		}

		/// <summary>
		/// Loads from the given file. Entries are added or overwritten but never cleared, so
		/// earlier loads remain.
		/// </summary>
		public virtual void LoadCalendar(string CalendarFile)
		{
			LoadCalendarFile(CalendarFile);
		}

		/// <summary>
		/// Builds an unsorted snapshot in hashtable order. BeginLoadData suspends notifications and
		/// index upkeep while the rows are added.
		/// </summary>
		public virtual DataTable GetDataTable()
		{
			DataTable tbl = new DataTable("Calendar");
			tbl.Columns.Add("countryName", typeof(string));
			tbl.Columns.Add("calendarCode", typeof(string));

			tbl.BeginLoadData();
			lock (_ccyBycountryCode.SyncRoot)
			{
				foreach (Calendar c in _ccyBycountryCode.Values)
				{
					tbl.Rows.Add(new object[] {c.countryName, c.calendarCode});
				}
			}
			tbl.EndLoadData();

			return tbl;
		}

		/// <summary>
		/// Holding the lock keeps the array size and the enumeration in agreement; the result is
		/// sorted with the default string comparer.
		/// </summary>
		public virtual string[] GetCalendarCodes()
		{
			lock (_ccyBycountryCode.SyncRoot)
			{
				string[] ret = new string[_ccyBycountryCode.Values.Count];

				int i = 0;
				foreach (Calendar c in _ccyBycountryCode.Values)
				{
					ret[i++] = c.calendarCode;
				}

				Array.Sort(ret);

				return ret;
			}
		}

		/// <summary>
		/// Returns the <c>Calendar</c> with the given Calendar code; throws
		/// <c>ArgumentException</c> if no such Calendar exists.
		/// </summary>
		public virtual Calendar this[string calendarCode]
		{
			get
			{
				lock (_ccyBycountryCode.SyncRoot)
				{
					// The check and the fetch share one lock. Keys compare by string equality, so
					// lookups are case-sensitive, and a null code makes Contains throw
					// ArgumentNullException.
					if (!_ccyBycountryCode.Contains(calendarCode)) throw new ArgumentException("Calendar not found", "calendarCode");

					return (Calendar)_ccyBycountryCode[calendarCode];
				}
			}
		}

		public virtual bool ContainsCalendarCode(string calendarCode)
		{
			lock (_ccyBycountryCode.SyncRoot)
			{
				return _ccyBycountryCode.Contains(calendarCode);
			}
		}

		[FileIOPermissionAttribute(SecurityAction.Assert, Unrestricted = true)]
		private void LoadCalendarFile(string CalendarFile)
		{
			string name = "";
			string countryCode = "";

			try
			{
				// Each line is split on commas. Lines with fewer than two fields are skipped,
				// field 0 is the code, field 1 is the name, and extra fields are ignored.
				StreamReader reader = File.OpenText(CalendarFile);
				while (reader.Peek() >= 0)
				{
					string[] words = reader.ReadLine().Split(',');

					if (words.Length >= 2)
					{
						for (int i = 0; i < words.Length; ++i)
						{
							try
							{
								switch (i)
								{
									case 0:
										countryCode = words[i];
										break;
									case 1:
										name = words[i];
										break;
								}
							}
							catch (Exception) //ignore
							{
								break;
							}
						}

						// A row is kept only if it has a non-empty name and a code of exactly two
						// characters; for example, "US,United States" is stored under "US". A
						// later row with the same code overwrites the earlier one.
						if ((name != String.Empty) && (countryCode.Length == 2))
							_ccyBycountryCode[countryCode] = new Calendar(name, countryCode);
					}
				}
				if (reader != null) reader.Close();
			}
			catch (Exception e)
			{
				// Any failure, including a read error, becomes an ApplicationException that names
				// the file and carries the original as its inner exception. Entries added before
				// the failure stay in the table.
				throw new ApplicationException(
					String.Format("Unable to load the Calendar metadata table from {0}", CalendarFile), e);
			}
		}

		/// <summary>
		/// Yields Calendar values in hashtable order.
		/// </summary>
		public virtual IEnumerator GetEnumerator()
		{
			return _ccyBycountryCode.Values.GetEnumerator();
		}

		public static CalendarTable ReadOnly(CalendarTable CalendarTable)
		{
			if (CalendarTable == null)
				throw new ArgumentNullException("CalendarTable");

			return new ReadOnlyCalendarTable(CalendarTable);
		}

		/// <summary>
		/// This wrapper's own hashtable stays empty. Every read is forwarded to the wrapped table,
		/// and both LoadCalendar overloads throw NotSupportedException.
		/// </summary>
		private sealed class ReadOnlyCalendarTable : CalendarTable
		{
			private readonly CalendarTable _CalendarTable;

			internal ReadOnlyCalendarTable(CalendarTable CalendarTable)
			{
				_CalendarTable = CalendarTable;
			}

			public override void LoadCalendar()
			{
				throw new NotSupportedException("Read-only FieldTable cannot be modified.");
			}

			public override void LoadCalendar(string CalendarFile)
			{
				throw new NotSupportedException("Read-only FieldTable cannot be modified.");
			}

			public override DataTable GetDataTable()
			{
				return _CalendarTable.GetDataTable();
			}

			public override string[] GetCalendarCodes()
			{
				return _CalendarTable.GetCalendarCodes();
			}

			public override Calendar this[string calendarCode]
			{
				get { return _CalendarTable[calendarCode]; }
			}

			public override bool ContainsCalendarCode(string calendarCode)
			{
				return _CalendarTable.ContainsCalendarCode(calendarCode);
			}

			public override IEnumerator GetEnumerator()
			{
				return _CalendarTable.GetEnumerator();
			}
		}
	}
}
