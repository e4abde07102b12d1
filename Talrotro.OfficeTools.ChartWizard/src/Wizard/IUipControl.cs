using System.Windows.Forms;
using Microsoft.ApplicationBlocks.UIProcess;

namespace Talrotro.OfficeTools.Wizard
{
    /// <summary>
    /// A wizard step as the UIP page sees it: builds its control once, then is activated on each visit.
    /// </summary>
    public interface IUipControl
    {
        string Caption { get; }
        UserControl CreateControl();
        void Activate(ControllerBase controller);
        void Deactivate();
    }

    /// <summary>
    /// A step that writes its UI into the model before the wizard moves on.
    /// </summary>
    public interface IUI2Model
    {
        void UI2Model();
    }
}
