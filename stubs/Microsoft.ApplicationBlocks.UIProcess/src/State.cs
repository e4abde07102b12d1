// Stands in for the UI Process Application Block's task state (Microsoft.ApplicationBlocks.UIProcess, a modified
// copy the product carried): a task's keyed values, raising StateChanged on each change.
using System;
using System.Collections.Generic;

namespace Microsoft.ApplicationBlocks.UIProcess
{
    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(string key) { Key = key; }

        public string Key { get; private set; }
    }
}

namespace Microsoft.ApplicationBlocks.UIProcess.State
{
    public delegate void StateChangedEventHandler(object sender, StateChangedEventArgs e);

    /// <summary>The state of one task: its id, the view it shows, and its keyed values.</summary>
    public class State
    {
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();
        private string _currentView;

        public State(Guid taskId) { TaskId = taskId; }

        public Guid TaskId { get; private set; }

        public event StateChangedEventHandler StateChanged;

        public string CurrentView
        {
            get { return _currentView; }
            set { _currentView = value; }
        }

        /// <summary>A missing key reads as null; every write raises StateChanged with its key.</summary>
        public object this[string key]
        {
            get
            {
                object value;
                return _items.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                _items[key] = value;
                OnStateChanged(key);
            }
        }

        /// <summary>Tells the listeners a value changed without writing one (a value changed inside itself).</summary>
        public void OnStateChanged(string key)
        {
            StateChangedEventHandler handler = StateChanged;
            if (handler != null)
                handler(this, new StateChangedEventArgs(key));
        }
    }
}
