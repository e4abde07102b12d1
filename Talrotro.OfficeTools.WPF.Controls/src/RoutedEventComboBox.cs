/*
 * Turns the ComboBox's plain drop-down-closed notification into a bubbling routed event, so parent
 * elements can handle every close through RoutedDropDownClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace Talrotro.OfficeTools.WPF.Controls
{
    public class RoutedEventComboBox : ComboBox
    {
        #region members
        /// <summary>
        /// Bubble routing sends the event from this control up through its ancestors, so a
        /// container can attach one handler.
        /// </summary>
        public static readonly RoutedEvent RoutedDropDownClosedEvent =
            EventManager.RegisterRoutedEvent("RoutedDropDownClosed",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RoutedEventComboBox));
        #endregion
        #region events
        public event RoutedEventHandler RoutedDropDownClosed
        {
            add { AddHandler(RoutedDropDownClosedEvent, value); }
            remove { RemoveHandler(RoutedDropDownClosedEvent, value); }
        }
        protected virtual void OnRoutedDropDownClosed(RoutedEventArgs e)
        {
            Debug.WriteLine("OnRoutedDropDownClosed");
            RaiseEvent(e);
        }
        protected override void OnDropDownClosed(EventArgs e)
        {
            Debug.WriteLine("OnDropDownClosed");
            // The base call runs first, so the plain DropDownClosed event fires before the routed
            // one.
            base.OnDropDownClosed(e);
            OnRoutedDropDownClosed(new RoutedEventArgs(
                RoutedDropDownClosedEvent, this));
        }
        #endregion
    }
}
