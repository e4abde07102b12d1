using System;
using System.Windows;
using System.Windows.Controls;
using Talrotro.OfficeTools.WindowsDocking;
using Talrotro.OfficeTools.WPF.Controls;
using Talrotro.Util;

namespace Talrotro.OfficeTools.NavigationTaskpane.WPF
{
    /// <summary>
    /// The WPF content of the navigation pane: the anchor cell, the search box and the data
    /// transparency request.
    /// </summary>
    internal class NavigationTaskpaneView : DockPanel
    {
        private readonly TextBlock _anchor = new TextBlock { Margin = new Thickness(24, 4, 4, 4) };
        private readonly AutoCompleteSearchTextBox _search = new AutoCompleteSearchTextBox { Margin = new Thickness(4) };

        public event EventHandler DataTransparencyRequested;

        public NavigationTaskpaneView(NavigationTaskpaneMode mode)
        {
            _search.SetKeyboardNavigationLogic(mode);
            var transparency = new Button { Content = "Data Transparency", Margin = new Thickness(4) };
            transparency.Click += (sender, e) =>
            {
                if (DataTransparencyRequested != null)
                    DataTransparencyRequested(this, EventArgs.Empty);
            };
            SetDock(_anchor, Dock.Top);
            SetDock(_search, Dock.Top);
            SetDock(transparency, Dock.Bottom);
            Children.Add(_anchor);
            Children.Add(_search);
            Children.Add(transparency);
            LastChildFill = false;
        }

        /// <summary>
        /// The content is aligned towards Excel: to the right when the pane is tiled on Excel's left.
        /// </summary>
        public void Show(ExcelAddress anchor, TilingDirection tilingDirection)
        {
            _anchor.Text = anchor == null ? "" : anchor.ToString();
            _anchor.HorizontalAlignment = tilingDirection == TilingDirection.Left ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        }

        public void FocusSearch()
        {
            _search.InputTextBox.Focus();
        }
    }
}
