// Stands in for the UI Process Application Block's WinForms views (Microsoft.ApplicationBlocks.UIProcess, a
// modified copy the product carried): the view base, the wizard transition contract and the view manager that
// builds a task's wizard container (the page above Back, Next, Finish and Cancel).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.ApplicationBlocks.UIProcess
{
    public class WindowsFormControlView : UserControl
    {
        public ControllerBase Controller { get; internal set; }

        public Navigator Navigator { get; internal set; }
    }

    public interface IWizardViewTransition
    {
        bool DoNext();
        bool DoBack();
        bool DoCancel();
        bool DoFinish();
        bool SupportsNext { get; }
        bool SupportsCancel { get; }
        bool SupportsFinish { get; }
        void WizardActivated();
        void Preload();
    }

    public interface IViewManager
    {
        /// <summary>Stores a view property of a task: NextEnabled, BackEnabled and FinishEnabled switch the buttons.</summary>
        void StoreProperty(Guid taskId, string name, object value);
        Control GetContainer(Guid taskId);
        void ActivateView(Guid taskId, string view, Navigator navigator);
    }

    /// <summary>
    /// One container per task. Each view name gets its view once (from the factory) and keeps it. The buttons
    /// follow the stored properties; Back is also off on the path's first view, Next on its last, and Finish
    /// wherever the view does not support it.
    /// </summary>
    public class WizardViewManager : IViewManager
    {
        private readonly Func<string, WindowsFormControlView> _createView;
        private readonly Dictionary<Guid, WizardContainer> _containers = new Dictionary<Guid, WizardContainer>();

        public WizardViewManager(Func<string, WindowsFormControlView> createView)
        {
            _createView = createView;
        }

        public void StoreProperty(Guid taskId, string name, object value)
        {
            Container(taskId).Properties[name] = value;
            Container(taskId).UpdateButtons();
        }

        public Control GetContainer(Guid taskId)
        {
            return Container(taskId);
        }

        public void ActivateView(Guid taskId, string view, Navigator navigator)
        {
            WizardContainer container = Container(taskId);
            WindowsFormControlView page;
            if (!container.Views.TryGetValue(view, out page))
            {
                page = _createView(view);
                page.Controller = navigator.Controller;
                page.Navigator = navigator;
                page.Dock = DockStyle.Fill;
                container.Views[view] = page;
            }
            container.Show(page, navigator);
        }

        private WizardContainer Container(Guid taskId)
        {
            WizardContainer container;
            if (!_containers.TryGetValue(taskId, out container))
                _containers[taskId] = container = new WizardContainer();
            return container;
        }
    }

    public class WizardContainer : UserControl
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();
        internal readonly Dictionary<string, WindowsFormControlView> Views = new Dictionary<string, WindowsFormControlView>();
        private readonly Panel _page = new Panel { Dock = DockStyle.Fill };
        private readonly Button _back = new Button { Text = "< &Back", Name = "buttonBack" };
        private readonly Button _next = new Button { Text = "&Next >", Name = "buttonNext" };
        private readonly Button _finish = new Button { Text = "&Finish", Name = "buttonFinish" };
        private readonly Button _cancel = new Button { Text = "Cancel", Name = "buttonCancel" };
        private WindowsFormControlView _current;
        private Navigator _navigator;

        public WizardContainer()
        {
            Size = new Size(680, 520);
            FlowLayoutPanel buttons = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4)
            };
            buttons.Controls.AddRange(new Control[] { _cancel, _finish, _next, _back });
            Controls.Add(_page);
            Controls.Add(buttons);
            _back.Click += delegate { Transition(t => t.DoBack()); };
            _next.Click += delegate { Transition(t => t.DoNext()); };
            _finish.Click += delegate { if (Transition(t => t.DoFinish())) _navigator.OnNavigated(); };
            _cancel.Click += delegate { if (Transition(t => t.DoCancel())) _navigator.OnCancelled(); };
            // The container has its window from the start, as the host's does, so the pages' controls get theirs
            // when added and work finished on other threads is marshalled to this one.
            CreateControl();
        }

        public Button BackButton { get { return _back; } }
        public Button NextButton { get { return _next; } }
        public Button FinishButton { get { return _finish; } }
        public Button CancelButton { get { return _cancel; } }

        /// <summary>The view shown now.</summary>
        public WindowsFormControlView CurrentView { get { return _current; } }

        internal void Show(WindowsFormControlView page, Navigator navigator)
        {
            _navigator = navigator;
            _current = page;
            Properties.Clear();
            _page.Controls.Clear();
            _page.Controls.Add(page);
            IWizardViewTransition transition = page as IWizardViewTransition;
            if (transition != null)
                transition.WizardActivated();
            UpdateButtons();
        }

        private bool Transition(Func<IWizardViewTransition, bool> move)
        {
            IWizardViewTransition transition = _current as IWizardViewTransition;
            return transition != null && move(transition);
        }

        internal void UpdateButtons()
        {
            WizardNavigator wizard = _navigator as WizardNavigator;
            IWizardViewTransition transition = _current as IWizardViewTransition;
            bool last = wizard == null || wizard.LastViewName == _navigator.CurrentState.CurrentView;
            _back.Enabled = Stored("BackEnabled") && wizard != null && wizard.CanGoBack;
            _next.Enabled = Stored("NextEnabled") && !last && transition != null && transition.SupportsNext;
            _finish.Enabled = Stored("FinishEnabled") && transition != null && transition.SupportsFinish;
            _cancel.Enabled = transition == null || transition.SupportsCancel;
        }

        private bool Stored(string name)
        {
            object value;
            return !Properties.TryGetValue(name, out value) || !(value is bool) || (bool)value;
        }
    }
}
