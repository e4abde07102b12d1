/*
 * Implements the field interface with a serializable type whose properties all return fixed
 * values: empty strings, zero, None masks and false flags, so any two instances answer every query
 * the same way. The static NormalizeMnemonic helper is the only member that computes anything from
 * its input. It turns free text into an upper-case mnemonic whose words are joined by underscores.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Talrotro.Util.Collections;
using Marshal = System.Runtime.InteropServices.Marshal;

namespace Talrotro.Util.Api.DataTypes
{
	[Serializable]
	sealed internal class ApiField : IField, IComparable, IComparable<string>, IComparable<ApiField>
	{
		#region Static Operations
		/// <summary>
		/// Trims the text, upper-cases it with the invariant culture, splits it on single spaces
		/// and drops the empty pieces that runs of spaces produce, then joins the remaining words
		/// with underscores. For example, "  last  price " becomes "LAST_PRICE". Only the space
		/// character separates words, so tabs inside the text are kept. Null or empty input is
		/// returned unchanged, and any exception yields null.
		/// </summary>
		public static string NormalizeMnemonic(String szSource)
		{
			if (string.IsNullOrEmpty(szSource))
				// source is null
				return szSource;

			try 
			{
				string[] szParts = szSource.Trim().ToUpper(System.Globalization.CultureInfo.InvariantCulture).Split(' ');
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (string m in szParts)
				{
					if (m != String.Empty) 
					{
						sb.Append(m);
						sb.Append(' ');
					}
				}
				// TrimEnd removes the separator added after the last word before spaces become
				// underscores, so the result never ends in an underscore.
				return sb.ToString().TrimEnd().Replace(' ', '_');
			}
			catch(IndexOutOfRangeException ) { return null;}
			catch (Exception ) { return null;}
		}
		#endregion

		public override int GetHashCode()
		{
			return 0;
		}

		public override bool Equals(object obj)
		{
			return true;
		}

		/// <summary>
		/// Returns the Mnemonic property, which is always the empty string here.
		/// </summary>
		public override string ToString()
		{
			return Mnemonic;
		}

		public static bool operator == (ApiField f1, ApiField f2)
		{
			return f1.Equals(f2);
		}

		/// <summary>
		/// Defined through == so the two operators always give opposite answers.
		/// </summary>
		public static bool operator != (ApiField f1, ApiField f2)
		{
			return !(f1 == f2);
		}

		#region IField Members

		public string Mnemonic
		{
			get { return String.Empty; }
		}

		public int ApiReferenceId
		{
			get { return 0; }
		}

		public FieldMarketApplicabilityMask MarketApplicability
		{
			get { return FieldMarketApplicabilityMask.None; }
		}

		public FieldFunctionalApplicablilityMask FunctionalApplicability
		{
			get { return FieldFunctionalApplicablilityMask.None; }
		}

		public int DataType
		{
			get { return 0; }
		}

		public bool IsObsolete
		{
			get { return false; }
		}

		public string CategoryName
		{
			get { return String.Empty; }
		}

		/// <summary>
		/// Returns a one-element array holding zero, which lines up with the single empty name from
		/// GetCategoryNames.
		/// </summary>
		public short[] GetCategoryIds()
		{
			return new short[1];
		}

		public string[] GetCategoryNames()
		{
			return new string[] {String.Empty};
		}

		public string Description
		{
			get { return String.Empty; }
		}

		public string ExtendedDescription
		{
			get { return String.Empty; }
		}

		/// <summary>
		/// Returns null rather than an empty array, so callers must check before iterating;
		/// GetObsoleteMnemonics does the same.
		/// </summary>
		public IField[] GetOverrides()
		{
			return null;
		}

		public string[] GetObsoleteMnemonics()
		{
			return null;
		}

		public bool IsHeader
		{
			get { return false; }
		}

		public bool IsHistorical
		{
			get { return false; }
		}

		public bool IsRealTime
		{
			get { return false; }
		}

		public bool IsStatic
		{
			get { return false; }
		}

		public bool IsIntraday
		{
			get { return false; }
		}

		public bool IsBulkData
		{
			get { return false; }
		}

		public bool IsMarketDepth
		{
			get { return false; }
		}

		public bool IsGreek
		{
			get { return false; }
		}

		public bool IsConditionCode
		{
			get { return false; }
		}

		public bool IsBidAskOnlyFiltered
		{
			get { return false; }
		}

		public bool IsCustomVWAP
		{
			get { return false; }
		}

		public bool IsTalrotroVWAP
		{
			get { return false; }
		}

		public bool IsMarketDefinedVWAP
		{
			get { return false; }
		}

		public bool IsMarketValid(FieldMarketApplicabilityMask market)
		{
			return false;
		}

		#endregion

		#region IComparable Members

		public int CompareTo(ApiField other)
		{
			return 0;
		}

		public int CompareTo(string other)
		{
			return 0;
		}

		public int CompareTo(Object other)
		{
			return 0;
		}

		#endregion
	}
}
