using System.Collections.Generic;
using System.Windows.Forms;

namespace WizardControls
{
	/// <summary>
	/// An error provider for a wizard page: the errors it holds are shown again when the page is
	/// activated, since a hidden page loses its error icons.
	/// </summary>
	public class WizardErrorProvider : ErrorProvider
	{
		private readonly Dictionary<Control, string> _errors = new Dictionary<Control, string>();

		public new void SetError(Control control, string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				_errors.Remove(control);
			}
			else
			{
				_errors[control] = value;
			}
			base.SetError(control, value);
		}

		public void ContainerControlActivated()
		{
			foreach (KeyValuePair<Control, string> error in _errors)
			{
				base.SetError(error.Key, error.Value);
			}
		}
	}
}
