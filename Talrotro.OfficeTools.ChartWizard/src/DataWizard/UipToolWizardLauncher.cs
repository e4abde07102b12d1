using System;
using System.Collections.Generic;
using Microsoft.ApplicationBlocks.UIProcess;
using NLog;
using Talrotro.Util.Excel;
using Talrotro.Util.ServiceAdapters;

namespace Talrotro.OfficeTools.DataWizard
{
    /// <summary>
    /// Starts a UIP wizard inside a SmartClient-hosted tool. The cookie gives the Office application's ROT moniker,
    /// type and version and the activation parameters. ActivateAction starts the wizard task named by parameter 2
    /// (see WizardTasks); after each move the wizard is checked: finished runs FinishWizard and closes the tool,
    /// no longer running (cancelled) closes it.
    /// </summary>
    public abstract class UipToolWizardLauncher
    {
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        private readonly SmartClientHostAdapter _host;
        private string[] _parameters = new string[0];
        private ControllerBase _controller;

        protected UipToolWizardLauncher(object cookie)
        {
            _host = new SmartClientHostAdapter(cookie);
            IDictionary<string, string> parameters = _host.InitializationParameters;
            ActivationParameters = new Dictionary<string, string>(parameters);
            string value;
            RotCookie = parameters.TryGetValue(UserInterfaceHostMessages.ReservedKeyOfficeApplicationROTMoniker, out value) ? value : string.Empty;
            OfficeAppVersion = parameters.TryGetValue(UserInterfaceHostMessages.ReservedKeyOfficeApplicationVersion, out value) ? value : string.Empty;
            OfficeApplicationType type;
            OfficeType = parameters.TryGetValue(UserInterfaceHostMessages.ReservedKeyOfficeApplicationName, out value)
                         && Enum.TryParse(value, true, out type) ? type : OfficeApplicationType.Undefined;
        }

        public Dictionary<string, string> ActivationParameters { get; private set; }

        public string RotCookie { get; private set; }

        public string OfficeAppVersion { get; private set; }

        public OfficeApplicationType OfficeType { get; private set; }

        public Navigator Navigator { get; private set; }

        /// <summary>Raised when the wizard has ended (finished or cancelled) and the tool asked the host to close it.</summary>
        public event EventHandler Closed;

        protected abstract void InitializeWizardModel(ControllerBase controllerBase);
        protected abstract bool IsRunning(ControllerBase controllerBase);
        protected abstract bool IsFinished(ControllerBase controllerBase);
        protected abstract string GetWizardPath(ControllerBase controllerBase);
        protected abstract void FinishWizard(ControllerBase controllerBase);

        public string GetParameter(int index)
        {
            return _parameters[index];
        }

        public void ActivateAction(string[] parameters)
        {
            _parameters = parameters;
            WizardTask task = WizardTasks.Get(GetParameter(2));
            _controller = task.CreateController();
            Navigator = new WizardNavigator(_controller, new WizardViewManager(task.CreateView));
            Navigator.Navigated += OnNavigated;
            Navigator.Cancelled += delegate { Close(); };
            InitializeWizardModel(_controller);
        }

        /// <summary>Lends the Office application's Excel renderer (5 rows, 10 columns at most per write).</summary>
        protected void RentExcelRenderer(Action<ReportRendererExcelRot> action)
        {
            ReportRendererExcelRot renderer = new ReportRendererExcelRot(RotCookie, app => new ReportRendererExcel(app, 5, 10));
            try
            {
                action(renderer);
            }
            finally
            {
                renderer.Dispose();
            }
        }

        private void OnNavigated(object sender, EventArgs e)
        {
            if (IsFinished(_controller))
            {
                try
                {
                    FinishWizard(_controller);
                }
                catch (Exception ex)
                {
                    LOGGER.ErrorException("Finishing the wizard path " + GetWizardPath(_controller) + " failed", ex);
                }
                Close();
            }
            else if (!IsRunning(_controller))
            {
                Close();
            }
        }

        private void Close()
        {
            _host.Close(false);
            EventHandler handler = Closed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    /// <summary>A wizard task: its controller and the view shown for each view name.</summary>
    public class WizardTask
    {
        public WizardTask(Func<ControllerBase> createController, Func<string, WindowsFormControlView> createView)
        {
            CreateController = createController;
            CreateView = createView;
        }

        public Func<ControllerBase> CreateController { get; private set; }

        public Func<string, WindowsFormControlView> CreateView { get; private set; }
    }

    /// <summary>The wizard tasks this assembly holds, by name (the UIP configuration).</summary>
    public static class WizardTasks
    {
        private static readonly Dictionary<string, WizardTask> Tasks = new Dictionary<string, WizardTask>
        {
            // Every chart wizard view is a ChartWizardUipPage; the page picks its step by the view name.
            { "ChartWizard", new WizardTask(() => new ChartWizard.ChartWizardController(), view => new ChartWizard.ChartWizardUipPage()) },
        };

        public static WizardTask Get(string name)
        {
            return Tasks[name];
        }
    }
}
