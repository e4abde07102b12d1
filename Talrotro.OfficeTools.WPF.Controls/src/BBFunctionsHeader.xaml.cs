/*
 * Header list control whose only code clears the list box selection when the mouse leaves it, so
 * no entry stays highlighted after the pointer moves away.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Interaction logic for BBFunctionsHeader.xaml
    /// </summary>
    public partial class BBFunctionsHeader : UserControl
    {
        public BBFunctionsHeader()
        {
            InitializeComponent();
        }

        private void _listBoxHeaderItems_MouseLeave(object sender, MouseEventArgs e)
        {
            _listBoxHeaderItems.SelectedItem = null;
        }
    }
}
