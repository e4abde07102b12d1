#region

using System.Windows.Controls;
using Talrotro.OfficeTools.LinkManagerUI.ViewModels;

#endregion

namespace Talrotro.OfficeTools.LinkManagerUI.Views
{
    /// <summary>
    ///     ContentPage: baseclass for all views that can be placed as Content in other views. Holds a reference to a
    ///     view model with the actually used data.
    /// </summary>
    public partial class ContentPage : Page
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="givenViewModel">The associated view model.</param>
        public ContentPage(ViewModelBase givenViewModel)
        {
            // The view model is stored before InitializeComponent so that anything the XAML reads
            // during initialisation already sees it.
            CurrentContentViewModel = givenViewModel;
            // Builds the page from its XAML; the page holds a single ContentControl named
            // myContent.
            InitializeComponent();
        }

        /// <summary>
        ///     Accessor for the assocciated view model.
        /// </summary>
        public ViewModelBase CurrentContentViewModel { get; private set; }
    }
}
