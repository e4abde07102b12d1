using System;
using System.Windows;
using System.Windows.Controls;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    ///     Object holding the new path and the boolean to show whether the BarGraph is getting larger or not
    /// </summary>
    public class OnPathChangedEventArg : EventArgs
    {
        /// <param name="newPath">String path that is generated now</param>
        /// <param name="isBarGrowing">Boolean</param>
        public OnPathChangedEventArg(string newPath, bool isBarGrowing)
        {
            // Both values are fixed here. The class exposes them only through read-only
            // properties.
            _newPath = newPath;
            _isBarGrowing = isBarGrowing;
        }

        private string _newPath;

        private bool _isBarGrowing;

        public string NewPath
        {
            get { return _newPath; }
        }

        /// <summary>
        /// True when the bar is getting larger, false otherwise.
        /// </summary>
        public bool IsBarGrowing
        {
            get { return _isBarGrowing; }
        }
    }

    /// <summary>
    ///     Object holding the new path and the boolean to show whether there's an associated data widget for this selection
    /// </summary>
    public class OnItemSelectionChangedEventArg : EventArgs
    {
        private readonly string _newPath;
        private readonly bool _hasWidget;

        /// <param name="newPath">String path that is generated now</param>
        /// <param name="hasWidget">Boolean to show whether the selection has associated data widget</param>
        public OnItemSelectionChangedEventArg(string newPath, bool hasWidget)
        {
            // Immutable payload: the fields are readonly and set only in this constructor.
            _newPath = newPath;
            _hasWidget = hasWidget;
        }

        public string NewPath
        {
            get { return _newPath; }
        }

        public bool HasWidget
        {
            get { return _hasWidget; }
        }
    }

    /// <summary>
    ///     Object holding the new selected topicItem
    /// </summary>
    public class TopicSelectedEventArg : EventArgs
    {
        private TopicItem _securityItem;

        public TopicSelectedEventArg(TopicItem securityItem)
        {
            // The TopicItem passed in is stored as given and exposed as SecurityItem.
            _securityItem = securityItem;
        }

        public TopicItem SecurityItem
        {
            get { return _securityItem; }
        }
    }

    /// <summary>
    ///     Object holding updated children
    /// </summary>
    public class ChildrenChangedEventArg : EventArgs
    {
        private readonly DependencyObject _visualAdded;
        private readonly DependencyObject _visualRemoved;

        public ChildrenChangedEventArg(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            // Both values are stored as given without checks, so either one may reach a handler as
            // null.
            _visualAdded = visualAdded;
            _visualRemoved = visualRemoved;
        }

        public DependencyObject VisualAdded
        {
            get { return _visualAdded; }
        }

        public DependencyObject VisualRemoved
        {
            get { return _visualRemoved; }
        }
    }
}
