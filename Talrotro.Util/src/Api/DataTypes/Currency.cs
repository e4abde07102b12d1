/*
 * Provides a currency value type keyed by a three-letter ISO code, a process-wide table loaded
 * from a comma-separated resource embedded in the executing assembly, and designer helpers.
 * CurrencyTable keeps one shared instance whose synchronized hashtable maps each ISO code to a
 * Currency. LoadedInstance loads that table whenever it is empty. The ISO-based constructors and
 * the IsoCode setter look codes up through it, so an unknown code throws ArgumentException.
 * Dispose clears the shared map, and the next LoadedInstance access reloads it. ReadOnly wraps a
 * table so reads pass through and loading is refused.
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
	/// Adds InstanceDescriptor as a target so design-time serialization can rebuild a Currency
	/// through its four-argument constructor.
	/// </summary>
	sealed internal class CurrencyTypeConverter : TypeConverter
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
			if(value is Currency) 
			{
				if(destinationType == typeof(string)) 
				{
					return ((Currency)value).IsoCode;
				}
				else if(destinationType == typeof(InstanceDescriptor)) 
				{
					// The argument array below must follow the constructor order: the numeric
					// BLPCode, then Mnemonic, FullName and IsoCode.
					ConstructorInfo ci = typeof(Currency).GetConstructor(new Type[]{typeof(int), typeof(string), typeof(string), typeof(string)});
					Currency inst = (Currency)value;
					return new InstanceDescriptor(ci, new object[]{inst.BLPCode, inst.Mnemonic, inst.FullName, inst.IsoCode});
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	sealed internal class CurrencyIsoCodeConverter : StringConverter
	{
		private TypeConverter.StandardValuesCollection _relations;

		public CurrencyIsoCodeConverter()
		{
			// Captures the sorted ISO codes once. Building this converter triggers LoadedInstance,
			// so it can throw if the resource fails to load.
			_relations = new TypeConverter.StandardValuesCollection(CurrencyTable.LoadedInstance.GetISOCodes());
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
	[TypeConverter(typeof(CurrencyTypeConverter))]
	public sealed class Currency
	{
		private int _blpCode;
		private string _mnemonic;
		private string _fullName;
		private string _isoCode;

		/// <summary>
		/// Built directly with -999 and empty strings, so it needs no loaded table and is not one
		/// of its entries.
		/// </summary>
		public static readonly Currency Default = new Currency(-999, String.Empty, String.Empty, String.Empty);

		public Currency (int blpCode, string mnemonic, string fullName, string isoCode)
		{
			_blpCode = blpCode;
			_mnemonic = mnemonic;
			_fullName = fullName;
			_isoCode = isoCode;
		}

		/// <summary>
		/// Initialize from given ISO code.
		/// </summary>
		public Currency(string isoCode)
		{
			//	 This will throw if bad
			Currency cur = CurrencyTable.LoadedInstance[isoCode];
			_blpCode = cur.BLPCode;
			_mnemonic = cur.Mnemonic;
			_fullName = cur.FullName;
			_isoCode = cur.IsoCode;
		}

		/// <summary>
		/// Initialize from given ISO code and choose
		/// whether validation is lazy.
		/// </summary>
		/// <param name="isoCode">The given ISO code, e.g., "USD"</param>
		/// <param name="lazyValidation">If <c>true</c> the ISO code
		/// processing does not utilize i18n and treats upper and lower case
		/// equally; otherwise uses i18n and is case-seneitive.</param>
		public Currency(string isoCode, bool lazyValidation)
		{
			// With lazyValidation the exact code is tried first, then the invariant upper-case
			// form, so "usd" finds "USD". A second miss throws ArgumentException, and a null code
			// ends in a NullReferenceException from ToUpper.
			Currency cur;
			if (lazyValidation)
			{
				try
				{
					cur = CurrencyTable.LoadedInstance[isoCode];
				}
				catch   // First attempt failed,
				{   //  try converting to upper
					String isoCodeUpper = isoCode.ToUpper(CultureInfo.InvariantCulture);
					cur = CurrencyTable.LoadedInstance[isoCodeUpper];
				}
			}
			else
			{
				cur = CurrencyTable.LoadedInstance[isoCode];
			}

			//	 This will throw if bad ISO code
			_blpCode = cur.BLPCode;
			_mnemonic = cur.Mnemonic;
			_fullName = cur.FullName;
			_isoCode = cur.IsoCode;
		}

		public int BLPCode
		{
			get
			{
				return _blpCode;
			}
		}

		public string Mnemonic
		{
			get
			{
				if (_mnemonic == null)
				{
					return String.Empty;
				}

				return _mnemonic;
			}
		}

		public string FullName
		{
			get
			{
				if (_fullName == null)
				{
					return String.Empty;
				}

				return _fullName;
			}
		}

		[TypeConverter(typeof(CurrencyIsoCodeConverter))]
		[RefreshProperties(RefreshProperties.All)]
		public string IsoCode
		{
			get
			{
				if (_isoCode == null)
				{
					return String.Empty;
				}

				return _isoCode;
			}

			// Copies all four values from the table entry, so they always describe one currency.
			// An unknown code throws before any field changes.
			set
			{
				Currency cur = CurrencyTable.LoadedInstance[value];   //	 This will throw if bad ISO code

				_blpCode = cur.BLPCode;
				_fullName = cur.FullName;
				_isoCode = cur.IsoCode;
				_mnemonic = cur.Mnemonic;
			}
		}

		public override string ToString()
		{
			return IsoCode;
		}

		/// <summary>
		/// Writes only the ISO code and full name; BLPCode and Mnemonic are not written.
		/// </summary>
		public void SerializeToXml(XmlTextWriter writer)
		{
			writer.WriteStartElement("Currency");
			writer.WriteAttributeString("iso", IsoCode);
			writer.WriteAttributeString("name", FullName);
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Represents the collection of all Talrotro FX Currencies. Can be used as a 
	/// dictionary to lookup individual Currencies using the ISO code as the key.
	/// </summary>
	/// <example>
	///    Currency theCurrency = CurrencyTable.Instance["BRL"];
	/// </example>    
	public class CurrencyTable : IEnumerable, System.IDisposable
	{
		/// <summary>
		/// The shared table is created empty when the type initializes and is filled by
		/// LoadCurrency or LoadedInstance.
		/// </summary>
		private static CurrencyTable _this = new CurrencyTable();
		private Hashtable _ccyByISOCode;
		/// <summary>
		/// Serializes the empty check and the load in LoadedInstance, and also guards Dispose.
		/// </summary>
		private Object _lockobj;

		/// <summary>
		/// Internal constructor creates an empty currency table.
		/// Not to be called by clients.
		/// </summary>
		internal CurrencyTable()
		{
			_lockobj = new Object();
			_ccyByISOCode = Hashtable.Synchronized(new Hashtable());
		}

		/// <summary>
		/// A thread-safe, read-only CurrencyTable.
		/// NOTE: This does not call LoadCurrency; the singleton must be loaded via Instance.LoadCurrency()
		/// </summary>
		public static CurrencyTable Instance
		{
			get { return _this; }
		}

		public static CurrencyTable LoadedInstance
		{
			get
			{
				lock (_this._lockobj)
				{
					// An empty table, including one cleared by Dispose, triggers a load on the
					// next access.
					if (_this._ccyByISOCode.Count == 0)
					{
						_this.LoadCurrency();
					}
				}

				return _this;
			}
		}

		public virtual void LoadCurrency()
		{
			LoadCurencyFile();
		}

		/// <summary>
		/// Reads the same embedded resource as the parameterless overload.
		/// </summary>
		public virtual void LoadCurrency(string _currencyFile)
		{
			LoadCurencyFile();
		}

		/// <summary>
		/// Builds an unsorted snapshot in hashtable order with one row per ISO code.
		/// </summary>
		public virtual DataTable GetDataTable()
		{
			DataTable tbl = new DataTable("Currency");
			tbl.Columns.Add("BLPCode", typeof(Int32));
			tbl.Columns.Add("Mnemonic", typeof(string));
			tbl.Columns.Add("FullName", typeof(string));
			tbl.Columns.Add("IsoCode", typeof(string));

			tbl.BeginLoadData();
			lock (_ccyByISOCode.SyncRoot)
			{
				foreach (Currency c in  _ccyByISOCode.Values)
				{
					tbl.Rows.Add(new object[] {c.BLPCode, c.Mnemonic, c.FullName, c.IsoCode});
				}
			}
			tbl.EndLoadData();

			return tbl;
		}

		/// <summary>
		/// Mnemonics are not keys, so the sorted result can hold duplicates.
		/// </summary>
		public virtual string[] GetMnemonics()
		{
			lock (_ccyByISOCode.SyncRoot)
			{
				string[] ret = new string[_ccyByISOCode.Values.Count];

				int i = 0;
				foreach (Currency c in  _ccyByISOCode.Values)
				{
					ret[i++] = c.Mnemonic;
				}
				Array.Sort(ret);

				return ret;
			}
		}

		public virtual string[] GetISOCodes()
		{
			lock (_ccyByISOCode.SyncRoot)
			{
				string[] ret = new string[_ccyByISOCode.Values.Count];

				int i = 0;
				foreach (Currency c in  _ccyByISOCode.Values)
				{
					ret[i++] = c.IsoCode;
				}
				Array.Sort(ret);

				return ret;
			}
		}

		/// <summary>
		/// Returns the <c>Currency</c> with the given ISO code; throws
		/// <c>ArgumentException</c> if no such <c>Currency</c> exists.
		/// </summary>
		public virtual Currency this[string isoCode]
		{
			get
			{
				lock (_ccyByISOCode.SyncRoot)
				{
					if (!_ccyByISOCode.Contains(isoCode)) throw new ArgumentException("Currency not found", "isoCode");

					return (Currency)_ccyByISOCode[isoCode];
				}
			}
		}

		public virtual bool ContainsIsoCode(string isoCode)
		{
			lock (_ccyByISOCode.SyncRoot)
			{
				return _ccyByISOCode.Contains(isoCode);
			}
		}

		[FileIOPermissionAttribute(SecurityAction.Assert, Unrestricted = true)]
		private void LoadCurencyFile()
		{
			int blpCode = -1;
			string name = "";
			string fullName = "";
			string isoCode = "";

			try
			{
				// Lines are read from the named manifest resource rather than from a file on disk.
				using (var reader = new StreamReader(EmbeddedResource.Open(Assembly.GetExecutingAssembly(), "Talrotro.Util.String.Ccylist.tbl")))
				{
					while (reader.Peek() >= 0)
					{
						string[] words = reader.ReadLine().Split(',');

						// Rows need at least four comma-separated fields: field 0 is the numeric
						// code, field 1 the mnemonic, field 2 the full name and field 3 the ISO
						// code.
						if (words.Length >= 4)
						{
							for (int i = 0; i < words.Length; ++i)
							{
								try
								{
									switch (i)
									{
										case 0:
											// The number is parsed only when the field starts with
											// a digit or '-'. Otherwise blpCode keeps the value
											// from the previous line, or -1 on the first line. An
											// empty field or a lone "-" throws, and the catch ends
											// this line's field loop.
											if ((words[i].Length > 0 && char.IsDigit(words[i], 0)) || words[i][0] == '-')
												blpCode = Int32.Parse(words[i], NumberStyles.Integer);
											break;
										case 1:
											name = words[i];
											break;
										case 2:
											fullName = words[i];
											break;
										case 3:
											// A code that does not start with a letter is blanked,
											// so the length check below rejects the row.
											if (!Char.IsLetter(words[i], 0))
												isoCode = "";
											else
												isoCode = words[i];
											break;
									}
								}
								catch (Exception) //ignore
								{
									break;
								}
							}

							// A row is kept only with a non-empty mnemonic and a three-character
							// ISO code. For example, "12,Abc,Alpha,ABC" is stored under "ABC", and
							// a later row with the same code overwrites it.
							if ((name != String.Empty) && (isoCode.Length == 3))
								_ccyByISOCode[isoCode] = new Currency(blpCode, name, fullName, isoCode);
						}
					}
					if (reader != null) reader.Close();
				}
			}
			catch (Exception e)
			{
				// Wraps any failure in an ApplicationException that carries the original as its
				// inner exception; entries added before the failure stay in the table.
				throw new ApplicationException("Unable to load the Currency metadata table from embedded resource.", e);
			}
		}

		public virtual IEnumerator GetEnumerator()
		{
			return _ccyByISOCode.Values.GetEnumerator();
		}

		public static CurrencyTable ReadOnly(CurrencyTable currencyTable)
		{
			if (currencyTable == null)
				throw new ArgumentNullException("currencyTable");

			return new ReadOnlyCurrencyTable(currencyTable);
		}

		/// <summary>
		/// Forwards every read to the wrapped table and refuses both loads. The inherited Dispose
		/// clears only this wrapper's own empty map.
		/// </summary>
		private sealed class ReadOnlyCurrencyTable : CurrencyTable
		{
			private readonly CurrencyTable _currencyTable;

			internal ReadOnlyCurrencyTable(CurrencyTable currencyTable)
			{
				_currencyTable = currencyTable;
			}

			public override void LoadCurrency()
			{
				throw new NotSupportedException("Read-only FieldTable cannot be modified.");
			}

			public override void LoadCurrency(string currencyFile)
			{
				throw new NotSupportedException("Read-only FieldTable cannot be modified.");
			}

			public override DataTable GetDataTable()
			{
				return _currencyTable.GetDataTable();
			}

			public override string[] GetMnemonics()
			{
				return _currencyTable.GetMnemonics();
			}

			public override string[] GetISOCodes()
			{
				return _currencyTable.GetISOCodes();
			}

			public override Currency this [string isoCode]
			{
				get { return _currencyTable[isoCode]; }
			}

			public override bool ContainsIsoCode(string isoCode)
			{
				return _currencyTable.ContainsIsoCode(isoCode);
			}

			public override IEnumerator GetEnumerator()
			{
				return _currencyTable.GetEnumerator();
			}
		}

        /// <summary>
        /// Clearing the map empties the shared lookup, and LoadedInstance then reloads it on its
        /// next access.
        /// </summary>
        public void Dispose()
        {
            lock (_lockobj)
            {
                if (_ccyByISOCode != null)
                    _ccyByISOCode.Clear();
            }
        }
    }
}
