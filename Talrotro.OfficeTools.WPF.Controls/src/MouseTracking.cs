namespace Talrotro.OfficeTools.WPF.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Input;


    /// <summary>
    /// Defines a class of attached properties that can be set against a UIElement
    /// so that the current mouse location will be tracked and updated. The mouse
    /// can be tracked in absolute or relative terms.
    /// </summary>
    public static class MouseTracking
    {
        #region Display Options

        #region Absolute Display

        /// <summary>
        /// The point that represents the mouse being outside of the element being
        /// tracked. It is used for both Absolute and Relative tracking.
        /// </summary>
        public static readonly Point MouseOutPoint = new Point(-1d, -1d);


        /// <summary>
        /// Defines the IsTracking attached property that can be applied to your
        /// UIElements that require the mouse position to be tracked. This property
        /// on its own will not do anything - you also need to track one or both
        /// of the positions.
        /// </summary>
        public static DependencyProperty IsTrackingProperty =
            DependencyProperty.RegisterAttached(
                "IsTracking",
                typeof(bool),
                typeof(MouseTracking),
                new PropertyMetadata(
                    false,
                    HandleIsTrackingChanged));
        

        public static bool GetIsTracking(DependencyObject d)
        {
            return (bool)d.GetValue(IsTrackingProperty);
        }
        

        public static void SetIsTracking(DependencyObject d, bool b)
        {
            d.SetValue(IsTrackingProperty, b);
        }


        /// <summary>
        /// Only a UIElement may carry IsTracking; anything else throws ArgumentException. The
        /// callback runs only when the value actually changes, so setting true twice does not
        /// attach the handlers twice.
        /// </summary>
        static private void HandleIsTrackingChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Ensure that we are dealing with a UIElement.
            if ((d == null) || !(d is UIElement))
            {
                throw new ArgumentException(
                    string.Format(
                        "Expecting UIElement Got {0}.",
                        d.GetType().Name));
            }

            UIElement el = (UIElement)d;

            if ((bool)e.NewValue)
            {
                // Tracking is being turned on - add the event handlers.
                el.PreviewMouseMove += HandleElementMouseMove;
                el.MouseLeave += HandleElementMouseLeave;
                el.MouseEnter += HandleElementMouseEnter;
            }
            else
            {
                // Tracking is being turned off - remove the event handlers.
                el.PreviewMouseMove -= HandleElementMouseMove;
                el.MouseLeave -= HandleElementMouseLeave;
                el.MouseEnter -= HandleElementMouseEnter;
            }
        }


        /// <summary>
        /// Does nothing: after entering, both positions keep MouseOutPoint until the first
        /// PreviewMouseMove arrives.
        /// </summary>
        private static void HandleElementMouseEnter(
            object sender,
            MouseEventArgs e)
        {
            // We don't actually do anything - selecting will start next mouse move.
        }


        private static void HandleElementMouseLeave(
            object sender,
            MouseEventArgs e)
        {
            UIElement el = (UIElement)sender;

            // While IsMouseOver is still true the pointer remains within this element, so the last
            // positions are kept instead of being reset.
            if (el.IsMouseOver) // Are at least one level up in the tree
            {
                return;         // Will be reset when next bubbled to
            }

            // Set the location back to the mouse out point.
            SetMousePosition(el, MouseOutPoint);
            // Both positions are reset together, so either one reading (-1,-1) means the pointer
            // is outside.
            SetRelativeMousePosition(el, MouseOutPoint);
        }


        /// <summary>
        /// Runs on the tunnelling PreviewMouseMove, which reaches this element before its children,
        /// so a child handling MouseMove does not stop the update.
        /// </summary>
        private static void HandleElementMouseMove(
            object sender,
            MouseEventArgs e)
        {
            UIElement el = (UIElement)sender;
            // Measured in the element's own coordinates, with the origin at its top-left corner.
            Point absolute = e.GetPosition(el);

            // Relative is a fraction of the rendered size: (50, 25) over a 200 by 100 element
            // gives (0.25, 0.25). A zero width or height gives infinity or NaN, as this is double
            // division.
            Point relative =
                new Point(
                    absolute.X / el.RenderSize.Width, 
                    absolute.Y / el.RenderSize.Height);

            SetMousePosition(el, absolute);
            SetRelativeMousePosition(el, relative);
        }

        #endregion

        #region Mouse Position Dependency Property

        /// <summary>
        /// The Mouse Position reflects the exact mouse location within
        /// the UIElement. The UIElement with this set as attached property
        /// must be tracking also. This returns a snap shot so is ReadOnly.
        /// </summary>
        public static DependencyPropertyKey MousePositionPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly(
                "MousePosition",
                typeof(Point),
                typeof(MouseTracking),
                new PropertyMetadata(MouseOutPoint));


        /// <summary>
        /// Sets the Mouse Position for the given UIElement. 
        /// This is a private setter.
        /// </summary>
        private static void SetMousePosition(DependencyObject d, Point p)
        {
            // The default of this property is MouseOutPoint, declared above the key; static fields
            // initialize in textual order, so moving it below would make the default (0,0).
            d.SetValue(MousePositionPropertyKey, p);
        }


        /// <summary>
        /// Gets the Mouse Position for the given UIElement.
        /// This is a public getter and allows binding.
        /// </summary>
        public static Point GetMousePosition(DependencyObject d)
        {
            // MousePositionProperty is read from the key during static initialization, so its
            // declaration must stay below MousePositionPropertyKey or it would be null.
            return (Point)d.GetValue(MousePositionProperty);
        }
        
        /// <summary>
        /// Defines the dependency property so that the Mouse Position will
        /// only be Read Only to client software.
        /// This allows binding. 
        /// </summary>
        public static DependencyProperty MousePositionProperty = MousePositionPropertyKey.DependencyProperty;
        
        #endregion

        #region Relative Mouse Position Dependency Property

        /// <summary>
        /// Defines the Relative Mouse Position dependency key to hold the mouse position
        /// relative to the UIElement as fraction of the associated width and height.
        /// </summary>
        public static DependencyPropertyKey RelativeMousePositionPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly(
                "RelativeMousePosition",
                typeof(Point),
                typeof(MouseTracking),
                new PropertyMetadata(MouseOutPoint));


        /// <summary>
        /// Sets the Relative Mouse Position for the given UIElement. 
        /// This is a private setter.
        /// </summary>
        private static void SetRelativeMousePosition(
            DependencyObject d,
            Point p)
        {
            d.SetValue(RelativeMousePositionPropertyKey, p);
        }


        /// <summary>
        /// Gets the Relative Mouse Position for the given UIElement.
        /// This is a public getter and allows binding.
        /// </summary>
        public static Point GetRelativeMousePosition(DependencyObject d)
        {
            // RelativeMousePositionProperty likewise must stay declared below
            // RelativeMousePositionPropertyKey.
            return (Point)d.GetValue(RelativeMousePositionProperty);
        }


        /// <summary>
        /// Defines the dependency property so that the Relative Mouse Position will
        /// only be Read Only to client software.
        /// This allows binding. 
        /// </summary>
        public static DependencyProperty RelativeMousePositionProperty = 
            RelativeMousePositionPropertyKey.DependencyProperty;

        #endregion

        #endregion
    }
}
