using System.Collections.Generic;
using Talrotro.OfficeTools.DataModel;

namespace Talrotro.Util.Api.DataTypes
{
	/// <summary>
	/// The chosen fields, in order. Fields returns a copy, so a caller may pass it back to Remove.
	/// </summary>
	public class FieldList : ISelectedFieldsModel
	{
		private readonly List<IField> _fields;

		public FieldList(IField[] fields)
		{
			_fields = new List<IField>(fields);
		}

		public IField[] Fields
		{
			get { return _fields.ToArray(); }
		}

		public void Add(IField field)
		{
			_fields.Add(field);
		}

		public void Remove(IField[] fields)
		{
			foreach (IField field in fields)
			{
				_fields.Remove(field);
			}
		}

		public void Move(int sourceIndex, int targetIndex)
		{
			IField field = _fields[sourceIndex];
			_fields.RemoveAt(sourceIndex);
			_fields.Insert(targetIndex, field);
		}

		public static List<string> BuildMnemonicList(IField[] fields)
		{
			List<string> mnemonics = new List<string>(fields.Length);
			foreach (IField field in fields)
			{
				mnemonics.Add(field.Mnemonic);
			}
			return mnemonics;
		}
	}
}
