// Stand-in for PopupControl.Popup, a third-party control (not on NuGet) that shows a user control
// in a drop-down below another control.
using System.Drawing;
using System.Windows.Forms;

namespace PopupControl
{
	public class Popup : ToolStripDropDown
	{
		private readonly Control _content;
		private readonly ToolStripControlHost _host;

		public Popup(Control content)
		{
			_content = content;
			AutoSize = false;
			Padding = Padding.Empty;
			Font = content.Font;
			content.Location = Point.Empty;
			_host = new ToolStripControlHost(content) { AutoSize = false, Padding = Padding.Empty, Margin = Padding.Empty };
			Items.Add(_host);
			Size = content.Size;
		}

		/// <summary>
		/// Shows the content below the control, as wide as the popup.
		/// </summary>
		public void Show(Control control)
		{
			Size size = new Size(Width, _content.Height);
			_host.Size = size;
			Size = size;
			Show(control, 0, control.Height);
			_content.Focus();
		}
	}
}
