// Stands in for the UI Process Application Block's navigators (Microsoft.ApplicationBlocks.UIProcess, a modified
// copy the product carried): a task with its state, and a wizard walking a list of views forward and back.
using System;
using System.Collections.Generic;

namespace Microsoft.ApplicationBlocks.UIProcess
{
    public class Navigator
    {
        public Navigator(ControllerBase controller, IViewManager viewManager)
        {
            Controller = controller;
            ViewManager = viewManager;
            CurrentState = new State.State(Guid.NewGuid());
            controller.Navigator = this;
        }

        public ControllerBase Controller { get; private set; }

        public State.State CurrentState { get; private set; }

        public IViewManager ViewManager { get; private set; }

        /// <summary>Raised after each move to a view, a finish or a cancel.</summary>
        public event EventHandler Navigated;

        /// <summary>Raised when the user cancels the task.</summary>
        public event EventHandler Cancelled;

        public virtual void Navigate(string view)
        {
            CurrentState.CurrentView = view;
            ViewManager.ActivateView(CurrentState.TaskId, view, this);
            OnNavigated();
        }

        public void OnNavigated()
        {
            EventHandler handler = Navigated;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public void OnCancelled()
        {
            EventHandler handler = Cancelled;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    /// <summary>Walks the views of the current path; the path can change while the wizard runs.</summary>
    public class WizardNavigator : Navigator
    {
        private readonly List<string> _views = new List<string>();

        public WizardNavigator(ControllerBase controller, IViewManager viewManager)
            : base(controller, viewManager)
        {
        }

        public IList<string> Views { get { return _views.AsReadOnly(); } }

        public string LastViewName
        {
            get { return _views.Count == 0 ? null : _views[_views.Count - 1]; }
        }

        /// <summary>Sets the views of a new path; the views before the current one stay (a path forks after it).</summary>
        public void SetPath(IEnumerable<string> views)
        {
            int keep = _views.IndexOf(CurrentState.CurrentView) + 1;
            _views.RemoveRange(keep, _views.Count - keep);
            _views.AddRange(views);
        }

        public void NavigateNext()
        {
            int index = _views.IndexOf(CurrentState.CurrentView);
            if (index + 1 < _views.Count)
                Navigate(_views[index + 1]);
        }

        public void NavigateBack()
        {
            int index = _views.IndexOf(CurrentState.CurrentView);
            if (index > 0)
                Navigate(_views[index - 1]);
        }

        public bool CanGoBack
        {
            get { return _views.IndexOf(CurrentState.CurrentView) > 0; }
        }
    }
}
