/*
 * Contract for a controller that exposes a label, a control and a drop target, holds a
 * selected-fields model, and adds or removes fields.
 */
using Talrotro.OfficeTools.DataModel;
using Talrotro.Util.Api.DataTypes;

using System.Windows.Forms;


namespace Talrotro.OfficeTools.TSFieldsSearchTool
{
	public interface ISelectedFieldsController
	{
		Label Label { get; }
		Control Control { get; }
		Control DropTarget { get; }
		ISelectedFieldsModel Model { get; set; }
		void Add(IField field);
		void RemoveSelected();
		void RemoveAll();
	}
}
