/*
 * Holds two process-wide window handles as static properties; each is IntPtr.Zero until set, and
 * every caller shares the same values.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Talrotro.Util
{
	public class HostHandle
	{
		private static IntPtr _hostHandle = new IntPtr();
		private static IntPtr _excelHandle = new IntPtr();
		public static IntPtr HostHwnd
		{ 
			get
			{ 
				return _hostHandle;
			}
			set			
			{
				_hostHandle = value;
			}
		}
		public static IntPtr ExcelHwnd
		{
			get
			{
				return _excelHandle;
			}
			set
			{
				_excelHandle = value;
			}
		}
	}
}
