using System.Windows;
using System.Windows.Controls;
using Talrotro.OfficeTools.LinkManagerUI.ViewModels;
using System.Threading;
using System.Windows.Threading;

namespace Talrotro.OfficeTools.LinkManagerUI.Views
{
    /// <summary>
    ///     This user control is a replacement for the LinkManagerView if the LM is closed with unsaved changes. The user has
    ///     the option to save or discard these changes. Afterwards the LM will close automatically.
    /// <para>
    ///     When there was no direct user interaction (closing the LM without saving and not changing the provided selection)
    ///     this control
    ///     will appear. After <see cref="ClosingLinkManagerViewModel.TimeToShowQuitCommand" /> has passed a quit command
    ///     is available. The reason is that, in the aformentioned situation, the XlFile is still open and this may cause future
    ///     problems when it needs to be opened by the LinkManager.
    /// </para>
    ///     see also: <see cref="OfficeTools.LinkManagerUI.Bindings.ClosingLinkManagerView" />
    ///     :
    ///     <see cref="OfficeTools.LinkManagerUI.ViewModels.ClosingLinkManagerViewModel" />
    /// </summary>
    public partial class ClosingLinkManagerView : UserControl
    {
        private Dispatcher _myDispatcher;

        public ClosingLinkManagerView()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The button stays hidden until the delay has passed, and is hidden again each time
            // the view loads.
            CloseButton.Visibility = Visibility.Hidden;
            _myDispatcher = Dispatcher.CurrentDispatcher;
            // The wait runs on a background thread so the UI stays responsive while the quit
            // button is hidden.
            new Thread(() =>
                {
                    int sleepTime = 0;
                    // DataContext belongs to the UI thread, so it is read through the dispatcher.
                    // TimeToShowQuitCommand is in seconds, so 5 becomes 5000 ms.
                    _myDispatcher.Invoke(() => sleepTime = ((ClosingLinkManagerViewModel) DataContext).TimeToShowQuitCommand * 1000);
                    Thread.Sleep(sleepTime);
                    // Showing the button must also happen on the UI thread. The thread keeps
                    // running even if the view unloads first.
                    _myDispatcher.Invoke(() => CloseButton.Visibility = Visibility.Visible);
                }).Start();
        }
    }
}
