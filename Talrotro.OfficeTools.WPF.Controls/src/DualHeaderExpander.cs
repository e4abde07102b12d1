/*
 * Expander that swaps Header and SecondaryHeader on every expand and every collapse. As a result,
 * one header shows in one state and the other header in the other state. The swap is skipped while
 * SecondaryHeader is null. Each constructor attaches the Expanded and Collapsed handlers once
 * through InitEvent. The content and header constructors also stretch the control in both
 * directions.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// This is a custom component that displays dual header when the container is expanded/ collapsed
    /// Set the Header and SecondaryHeader to update different header

    public class DualHeaderExpander : Expander
    {
        private object _mainHeader;
        private object _dummyHeader;

        /// <summary>
        /// Registered with no metadata, so it defaults to null and the swap stays off until a value
        /// is set.
        /// </summary>
        private static DependencyProperty SecondaryHeaderProperty =
            DependencyProperty.RegisterAttached("SecondaryHeader", typeof(object), typeof(DualHeaderExpander));

        /// <summary>
        /// Defaults to true.
        /// </summary>
        private static DependencyProperty IsAnimationEnabledProperty =
            DependencyProperty.RegisterAttached("IsAnimationEnabled", typeof(bool), typeof(DualHeaderExpander),
                new PropertyMetadata(true));

        public DualHeaderExpander()
        {
            // Unlike the other constructors, this one leaves the alignment at the Expander
            // defaults.
            Loaded += DualHeaderExpander_Loaded;
            InitEvent();
        }

        public DualHeaderExpander(object content, object mainHeader)
        {
            Content = content;
            Header = mainHeader;
            Loaded += DualHeaderExpander_Loaded;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
            InitEvent();
        }

        public DualHeaderExpander(object content, object mainHeader, object secondaryHeader)
        {
            Content = content;
            Header = mainHeader;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
            Loaded += DualHeaderExpander_Loaded;
            // Whether it is set before or after Header makes no difference, since nothing runs
            // until the first expand or collapse.
            SecondaryHeader = secondaryHeader;
            InitEvent();
        }

        /// <summary>Inits the event.</summary>
        private void InitEvent()
        {
            Collapsed += DualHeaderExpander_Collapsed;
            Expanded += DualHeaderExpander_Expanded;
        }

        /// <summary>Handles the Loaded event of the DualHeaderExpander control.</summary>
        private void DualHeaderExpander_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the tree. By then Header may
            // already hold the swapped value.
            if (Header != null)
            {
                _mainHeader = Header;
            }
        }

        /// <summary>Handles the Expanded event of the DualHeaderExpander control.</summary>
        private void DualHeaderExpander_Expanded(object sender, RoutedEventArgs e)
        {
            if (SecondaryHeader != null)
            {
                // Swaps through _dummyHeader. For example, with Header "Summary" and
                // SecondaryHeader "Details", expanding shows "Details" and collapsing shows
                // "Summary" again. This works because expand and collapse alternate.
                _dummyHeader = Header;
                Header = SecondaryHeader;
                SecondaryHeader = _dummyHeader;
            }
        }

        /// <summary>Handles the Collapsed event of the DualHeaderExpander control.</summary>
        private void DualHeaderExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            if (SecondaryHeader != null)
            {
                // Same swap as on expand. Each state change flips the pair back.
                _dummyHeader = Header;
                Header = SecondaryHeader;
                SecondaryHeader = _dummyHeader;
            }
        }

        public object SecondaryHeader
        {
            get { return GetValue(SecondaryHeaderProperty); }
            set { SetValue(SecondaryHeaderProperty, value); }
        }

        public bool IsAnimationEnabled
        {
            get { return (bool) GetValue(IsAnimationEnabledProperty); }
            set { SetValue(IsAnimationEnabledProperty, value); }
        }
    }
}
