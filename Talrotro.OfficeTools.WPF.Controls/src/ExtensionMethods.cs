/*
 * Refresh runs an empty action on the element's dispatcher at Render priority. The call returns
 * only after pending work at that priority or higher, which includes layout and rendering, has
 * been processed.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Extension methods for UI elements
    /// </summary>
    public static class ExtensionMethods
    {
        private static Action EmptyDelegate = delegate() { };
        public static void Refresh(this UIElement uiElement)
        {
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }
    }
}
