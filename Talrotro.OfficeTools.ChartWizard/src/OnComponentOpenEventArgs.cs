/*
 * Holds the name of a component to open as event data, fixed once at construction and readable
 * only through ComponentName.
 */
using System;

namespace Talrotro.OfficeTools.ChartWizard
{
    public class OnComponentOpenEventArgs : EventArgs
    {
        /// <summary>
        /// Name of the component to be opened.
        /// </summary>
        private readonly string _componentName;

        /// <summary>
        /// The name is stored exactly as given, so null or empty names pass through unchanged.
        /// </summary>
        public OnComponentOpenEventArgs(string componentName)
        {
            _componentName = componentName;
        }

        public string ComponentName
        {
            get
            {
                return _componentName;
            }
        }
    }
}
