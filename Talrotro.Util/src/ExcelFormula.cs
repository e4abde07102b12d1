/*
 * Splits a single-function Excel formula such as =SUM(A1,B2) into a function name and a parameter
 * list. REGEX finds the call, and an ICSVReader splits the text between its parentheses. Each
 * editing method copies the parameters, changes the copy and re-parses "=name(params)" into a new
 * instance, so an instance never changes and its preceding and following text is not carried over.
 * When the formula does not match, name and the parameter array stay null.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Talrotro.Util
{
    public class ExcelFormula
    {
		private readonly string name;
		private readonly string[] listParams;

		/// <summary>
		/// The params group runs greedily to the last closing parenthesis, so =SUM(A1)+MAX(B1)
		/// yields the name SUM and the params A1)+MAX(B1.
		/// </summary>
		private static readonly Regex REGEX = new Regex(@"=\+?(?<preceding>[\w\s\""]+[\+\-\*\/\&]\s*)*(?<name>[\+\-\(]{0,1}\(*\w{1,}?)\((?<params>.*)\)(?<following>.*)",RegexOptions.Compiled);
		/// <summary>
		/// Detects that case: a ')' that appears before any '(' in the params text, as in
		/// A1)+MAX(B1.
		/// </summary>
		private static readonly Regex REGEX_COMPOUND_PARAM = new Regex(@"^\s*(?!$)[^(]*\)", RegexOptions.Compiled);

		#region NEW-VERSION
		public ExcelFormula(string formula) : this(formula, false) { }
		public ExcelFormula(string formula, bool throwOnPartialCapture) : this(formula,throwOnPartialCapture,new CSVReader())
		{ }

		public ExcelFormula(string formula, bool throwOnPartialCapture, ICSVReader csvReader)
		{
			var m = REGEX.Match(formula);
			if (m.Success)
			{
				name = m.Groups["name"].Value;
				var ps = m.Groups["params"].Value;

				if (throwOnPartialCapture)
				{
					// The match is not anchored at the start, so any text before the '=' makes the
					// two lengths differ.
					if (m.Length != formula.Length 
						|| REGEX_COMPOUND_PARAM.IsMatch(ps) 
						|| m.Groups["preceding"].Success 
						|| (m.Groups["following"].Success && m.Groups["following"].Value.Length > 0))
						throw new ArgumentException("Compound formula is not supported");
				}
				else
				{
					if (m.Groups["preceding"].Success)
						this.PrecedingText = m.Groups["preceding"].ToString();
					if (m.Groups["following"].Success)
						this.FollowingText = m.Groups["following"].ToString();
				}

				this.listParams = csvReader.GetCSVLine(ps);
			}
		}

		public string PrecedingText { get; set; }
		public string FollowingText { get; set; }


		public string Name { get { return name; } }

		public string[] Params { get { return listParams; } }

		/// <summary>
		/// Falls back to defaultValue only past the end; a negative index still throws.
		/// </summary>
		public string Param(int index, string defaultValue)
		{
			return (index >= listParams.Length) ? defaultValue : listParams[index];
		}

		public ExcelFormula AddParams(params object[] listAddlParams)//! 入参-有类型，出参-没类型
		{
			var list = new List<string>();
			list.AddRange(listParams);

			for (int i = 0; i < listAddlParams.Length; ++i)
			{
				list.Add(listAddlParams[i].ToString());
			}
			return ReplaceParams(list.ToArray());
		}

		/// <summary>
		/// Wraps each value in double quotes exactly as given, so abc becomes "abc", and then
		/// appends it.
		/// </summary>
		public ExcelFormula AddStringParams(params string[] listAddlParams)
		{
			string[] data = new string[listAddlParams.Length];
			for(int i=0; i<listAddlParams.Length;i++)
				data[i] = GetQuotedString(listAddlParams[i]);
			return AddParams(data);
		}

		public ExcelFormula ReplaceStringParam(int index, string value)
		{
			return _ReplaceStringParam(index, value, true);
		}

		public ExcelFormula ReplaceStringParamNoQuote(int index, string value)
		{
			return _ReplaceStringParam(index, value, false);
		}

		private ExcelFormula _ReplaceStringParam(int index, string value, bool addQuote)
		{
			var count = listParams.Length;
			var list = new string[count];
			// Copied so that the source instance keeps its parameters.
			Array.Copy(listParams, list, count);

			list[index] = (addQuote) ? GetQuotedString(value) : value;
			return ReplaceParams(list);
		}

		public ExcelFormula ShrinkParams(int paramCount)
		{
			int count = Math.Min(paramCount, listParams.Length);
			var newParams = new string[count];
			Array.Copy(listParams, newParams, count);
			return ReplaceParams(newParams);
		}

		/// <summary>
		/// Copies the parameters before and after the index: [a,b,c] with index 1 removed gives
		/// [a,c].
		/// </summary>
		public ExcelFormula RemoveParam(int param) //! source - immutable
		{
			int count = listParams.Length - 1;
			var list = new string[count];
			Array.Copy(listParams, list, param);
			Array.Copy(listParams, param + 1, list, param, count - param);
			return ReplaceParams(list);
		}

		/// <summary>
		/// Leaves out any preceding or following text, so Equals and GetHashCode compare only the
		/// name and parameters.
		/// </summary>
		public override string ToString()
		{
			return String.Format("={0}({1})", name, String.Join(",", listParams));
		}

		public override bool Equals(object obj)
		{
			ExcelFormula other = obj as ExcelFormula;
			if ((object)other == null) return false;
			return this.ToString() == other.ToString();
		}

		public override int GetHashCode()
		{
			return this.ToString().GetHashCode();
		}

		public static bool operator ==(ExcelFormula first, ExcelFormula second)
		{
			return ((object)first != null) ? first.Equals(second) : ((object)second == null || second.Equals(first));
		}

		public static bool operator !=(ExcelFormula first, ExcelFormula second)
		{
			return !(first == second);
		}

		#endregion

		#region private methods
		/// <summary>
		/// Re-parses through the one-argument constructor, so the new instance splits its params
		/// with a new CSVReader, whichever reader built this one.
		/// </summary>
		private ExcelFormula ReplaceParams(string[] list) //! 返回newInstance( without preceding & following text )
		{
			var csv = String.Join(",", list);
			return new ExcelFormula("=" + name + "(" + csv + ")");
		}

		private static string GetQuotedString(string data)
		{
			return string.Format("\"{0}\"",data);
		}
		#endregion
	}
}
