using System.Windows;
using System.Windows.Controls;

namespace Talrotro.OfficeTools.IntelliClone
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Builds the window from MainWindow.xaml; the window holds only an empty grid, so nothing
        /// else needs setting up here.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
