/*
 * Reads cell values and current regions from a running Excel instance, running each Excel call in
 * a CommandVBA through ExecuteCommandRepeat with tryLimit and retryInterval. Inside each call, COM
 * errors that mean Excel is busy are rethrown to ExecuteCommandRepeat. Any other COM error is
 * swallowed, leaving an empty string or the input address as the result.
 */
using Talrotro.Util.Excel;
using Microsoft.Office.Interop.Excel;
using System;
using System.Runtime.InteropServices;
using excel = Microsoft.Office.Interop.Excel;

namespace Talrotro.Util
{
	public class ReportReaderExcel : IReportReader
	{
		private readonly Application excelApp;
		private readonly int tryLimit;
		private readonly int retryInterval;

		public ReportReaderExcel(Application excelApp, int tryLimit, int retryInterval)
		{
			this.excelApp = excelApp;
			this.tryLimit = tryLimit;
			this.retryInterval = retryInterval;
		}

		public string ReadReport(ExcelAddress address)
		{
			string retStr = null;
			object[,] ret = null;
			new CommandVBA(() =>
			{
				Sheets sheets = null;
				if (!string.IsNullOrEmpty(address.Book))
				{
					// Apostrophes doubled for quoting in the address are undone to recover the
					// workbook's real name.
					string book = address.Book.Replace("''", "'");
					sheets = excelApp.Workbooks[book].Sheets;
				}
				else
				{
					// With no book given, this is the Worksheets collection of the application's
					// active workbook.
					sheets = excelApp.Worksheets;
				}

				try
				{
					// An empty sheet name skips evaluation, so the result is an empty string.
					if (address.Sheet != string.Empty && sheets[address.Sheet] != null)
					{
						object result = ExcelUtilVba.Evaluate(excelApp, address.Book, address.Sheet, address.LocalAddress.ToString());

						if (result is System.Double)
						{
							retStr = Convert.ToDouble(result).ToString();
						}
						else if (result is decimal) 
						{
							retStr = Convert.ToDecimal(result).ToString();
						}
						else
						{
							retStr = result as string;
							if ((retStr == null) && (result is object[,]))
							{
								ret = (result as object[,]);
								if (ret != null)
								{
									retStr = string.Empty;
									// Excel returns 1-based arrays, hence the loops starting at 1.
									// Values are read row by row and nulls are skipped, so
									// [[1,null],[2,3]] gives 1,2,3.
									for (int i = 1; i <= ret.GetLength(0); i++)
									{
										for (int j = 1; j <= ret.GetLength(1); j++)
										{
											if (ret[i, j] != null)
											{
												retStr = retStr + ret[i, j].ToString() + ",";
											}
										}
									}
									if (retStr.Length > 0)
										retStr = retStr.Remove(retStr.Length - 1);

								}
							}
							else if ( retStr == null && (result is DateTime))
							{
								retStr = result.ToString();
							}
						}
					}
				}
				catch (COMException ex)
				{
					if (IsExcelBusy(ex))
						throw;
				}
				finally
				{
					// Released on every try, including failed ones.
					ExcelUtil.Release(ref sheets);
				}
			}).ExecuteCommandRepeat(tryLimit, retryInterval, false); // 不会抛出异常，只会返回空 excel error has highest priority    

			if (retStr == null) 
			{
				retStr = string.Empty;
			}
			return retStr;
		}

		/// <summary>
		/// Unprotects the sheet before asking Excel for the current region. It then keeps the
		/// region's cells but restores the input's book and sheet. If a non-busy COM error occurs,
		/// the input address is returned.
		/// </summary>
		public ExcelAddress GetCurrentRegion(ExcelAddress address)
		{
			string currentRegion = string.Empty;
			ExcelAddress results = address;
			new CommandVBA(() =>
			{
				try
				{
					ExcelUtilVba.SetCellSheetProtection(excelApp, address.Sheet, false);
					currentRegion = ExcelUtilVba.GetCurrentRegion(excelApp, address.ToString());
					var a = new ExcelAddress(currentRegion, false); //且只能为本地
					results = new ExcelAddress(address.Book, address.Sheet, a.Column, a.Row, a.Column2, a.Row2);
				}
				catch (COMException ex) { if (IsExcelBusy(ex)) throw; } //是selection，错误范围。不会抛出异常，只会返回空 excel error has highest priority
			}).ExecuteCommandRepeat(tryLimit, retryInterval, false);
			return results;
		}

		private static bool IsExcelBusy(COMException ex)
		{
			return ex.ErrorCode == ExcelUtil.EXCEL_INTERRUPTED
				|| ex.ErrorCode == ExcelUtil.EXCEL_MSG_RETRY
				|| ex.ErrorCode == ExcelUtil.EXCEL_IN_EDITTING_MODE;
		}

	}
}
