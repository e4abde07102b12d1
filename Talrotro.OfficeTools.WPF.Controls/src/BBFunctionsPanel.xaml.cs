/*
 * Code-behind for a panel user control; it only loads its XAML-defined content and adds no
 * behaviour of its own.
 */
using System.Windows.Controls;
using Talrotro.OfficeTools.WPF.Controls;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Interaction logic for BBFunctionsPanel.xaml
    /// </summary>
    public partial class BBFunctionsPanel : UserControl
    {
        public BBFunctionsPanel()
        {
            InitializeComponent();
        }
    }
}
