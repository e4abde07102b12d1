using System.Drawing;
using System.Windows.Forms;

namespace WizardControls
{
	/// <summary>
	/// A tab control whose pages show the background of the control it sits on.
	/// </summary>
	public class TransparentTabControl : TabControl
	{
		public TransparentTabControl()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			TabPage page = e.Control as TabPage;
			if (page != null)
			{
				page.UseVisualStyleBackColor = false;
				page.BackColor = Color.Transparent;
			}
		}
	}
}
