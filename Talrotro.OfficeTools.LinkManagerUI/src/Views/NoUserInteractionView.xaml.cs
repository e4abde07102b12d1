#region

using System.Windows;
using System.Windows.Controls;
using Talrotro.OfficeTools.LinkManagerUI.ViewModels;

#endregion

namespace Talrotro.OfficeTools.LinkManagerUI.Views
{
    /// <summary>
    ///     Special View form the LinkManagerView if there was no user interaction.
    /// <para>
    ///     If for some reason the LinkManager has been started but the user never interacted, this view will appear.
    ///     Reason: You wait until the whole Excel application quits to find out that the "Open with LinkManager" item
    ///     was clicked accidentally. I absolutely dislike that annoying behaviour, since it also leaves an Excel
    ///     instance open...
    /// </para>
    /// </summary>
    public partial class NoUserInteractionView : UserControl
    {
        /// <summary>
        /// Shown instead of the LinkManagerView when the user never interacted, so the situation is
        /// made visible to the user.
        /// </summary>
        public NoUserInteractionView()
        {
            this.InitializeComponent();
        }
    }
}
