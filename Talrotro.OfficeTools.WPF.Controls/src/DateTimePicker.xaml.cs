/*
 * Declares the display formats that a date-time picker can be set to.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Talrotro.OfficeTools.WPF.Controls
{
#pragma warning disable
    public enum DateTimePickerFormat {Long, Short, Time, Custom}
#pragma warning restore
}
