/*
 * Serves field lookups from one shared ApiField. Both indexers and both lookup methods return that
 * same instance whatever mnemonic or reference id is passed. The preload methods do nothing, and
 * both counts report one field. Dispose releases nothing, so the factory keeps answering after it
 * is called.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Talrotro.Util.Collections;

namespace Talrotro.Util.Api.DataTypes
{
	sealed internal class ApiFieldFactory : IFieldFactory, IDisposable
	{
		/// <summary>
		/// The single field instance handed out for every lookup; it is created with the factory
		/// and never replaced.
		/// </summary>
		private readonly ApiField _theApiField = new ApiField();

		public ApiFieldFactory()
		{
		}

		public void Dispose()
		{
		}


		public IField this[string Mnemonic]
		{
			get { return GetField(Mnemonic); }
		}

		public IField GetField(string inputMnemonic)
		{
			return _theApiField;
		}

		public IField this[int apiReferenceId]
		{
			get { return GetActiveField(apiReferenceId); }
		}

		public IField GetActiveField(int apiReferenceId)
		{
			return _theApiField;
		}

		public void PreloadFields(string[] mnemonics)
		{
			return;
		}

		public void PreloadActiveFields(int[] apiReferenceIds)
		{
			return;
		}

		public string Version
		{
			get { return String.Empty; }
		}

		public Encoding TextEncoding
		{
			get { return Encoding.ASCII; }
		}

		public int ActiveFieldCount
		{
			get { return 1; }
		}

		public int TotalFieldCount
		{
			get { return 1; }
		}

		class ChecksumComparer : IComparer<String>
		{
			#region IComparer<string> Members

			public int Compare(string x, string y)
			{
				return 0;
			}

			#endregion
		}
	}
}
