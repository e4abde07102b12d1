using System;
using System.Windows.Forms;

namespace Talrotro.OfficeTools.CLRHost
{
	/// <summary>
	/// Base form of a tool run by the Excel-side CLR host. The host creates the tool, hands it its
	/// parameters, the owner window and its client through Attach, then calls ShowTool; it sends
	/// Excel events to the tool through AsyncInvokeAction.
	/// </summary>
	public class ToolBase : Form
	{
		protected string[] _parameters = new string[0];
		protected IntPtr _hwndOwner = IntPtr.Zero;
		protected IToolClient _client;

		/// <summary>
		/// A modal tool is shown as a dialog owned by the Excel window.
		/// </summary>
		public bool IsModalTool { get; set; }

		public void Attach(IToolClient client, string[] parameters, IntPtr hwndOwner)
		{
			_client = client;
			_parameters = parameters ?? new string[0];
			_hwndOwner = hwndOwner;
		}

		public void ShowTool()
		{
			if (IsModalTool)
			{
				ActivateModal();
			}
			else
			{
				Show(OwnerWindow());
			}
		}

		public virtual void ActivateModal()
		{
			ShowDialog(OwnerWindow());
		}

		/// <summary>
		/// An action sent by the host (an Excel event); tools that listen override this.
		/// </summary>
		public virtual void AsyncInvokeAction(IAsyncInvokeReturn callback, string[] parameters)
		{
		}

		private IWin32Window OwnerWindow()
		{
			return _hwndOwner == IntPtr.Zero ? null : new HostWindow(_hwndOwner);
		}

		private sealed class HostWindow : IWin32Window
		{
			public HostWindow(IntPtr handle) { Handle = handle; }
			public IntPtr Handle { get; private set; }
		}
	}
}
