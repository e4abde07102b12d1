using System.Windows.Controls;
using Talrotro.OfficeTools.LinkManagerUI.ViewModels;
using System.Windows;
using Talrotro.OfficeTools.LinkManagerUI.Models;

namespace Talrotro.OfficeTools.LinkManagerUI.Views
{
    /// <summary>
    ///     Interaction logic for ShapeUpdateItemView.xaml
    /// <para>see also: <see cref="OfficeTools.LinkManagerUI.Bindings.ShapeUpdateItemView"/> : <see cref="OfficeTools.LinkManagerUI.ViewModels.ShapeUpdateItemViewModel"/></para>
    /// </summary>
    public partial class ShapeUpdateItemView : UserControl
    {
        /// <summary>
        /// The layout and bindings come entirely from the XAML, and the view model supplies the
        /// data.
        /// </summary>
        public ShapeUpdateItemView()
        {
            this.InitializeComponent();
        }
    }
}
