namespace Talrotro.OfficeTools.WPF.Controls
{
    using System.Windows.Controls;
    
    /// <summary>
    /// Represents a navigation menu control.
    /// </summary>
    public partial class NavigationMenu : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationMenu"/> class.
        /// </summary>
        public NavigationMenu()
        {
            // InitializeComponent assigns _listBoxMenu from the XAML; ListBoxMenu would be null
            // before this call.
            this.InitializeComponent();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets a reference to the <see cref="AnimatedListBox"/> control that contains the menu items
        /// associated with the <see cref="NavigationMenu"/>.
        /// </summary>
        public AnimatedListBox ListBoxMenu
        {
            get 
            {
                // Returns the list box instance created from the XAML, which stays the same for
                // the life of the menu.
                return this._listBoxMenu;
            }
        }
        #endregion
    }
}
