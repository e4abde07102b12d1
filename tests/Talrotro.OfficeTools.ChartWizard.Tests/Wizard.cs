using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.UIProcess;
using Talrotro.SmartClient.Hosting;
using Talrotro.Start;
using Talrotro.Util;
using Talrotro.Util.ServiceAdapters;

// One wizard at a time: the tests share the process's windows, settings and Office stand-ins.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Talrotro.OfficeTools.ChartWizard.Tests
{
    /// <summary>The chart wizard as the start program opens it, in a form, over a copy of the chart store.</summary>
    sealed class Wizard : IDisposable
    {
        public readonly object App;
        public readonly SmartClientHost Host;
        public readonly WizardContainer Container;
        public readonly WizardNavigator Navigator;
        public readonly string Store;
        private readonly Form _form = new Form { Width = 700, Height = 560 };

        public Wizard(string office, string mode, params string[] pairs)
        {
            Store = Path.Combine(Path.GetTempPath(), "charts-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "charts.xml"), Store);
            Environment.SetEnvironmentVariable("TALROTRO_CHART_STORE", Store);
            // The terminal lists HS charts (read by the chart control from their definitions) too.
            string ini = Path.Combine(Path.GetTempPath(), "chartwizard-terminal.ini");
            File.WriteAllText(ini, "[CHARTS]\nIS_ENABLED_HSCHARTS=1\n");
            Environment.SetEnvironmentVariable("TALROTRO_TERMINAL_INI", ini);
            Func<string> print;
            App = ChartWizardTool.OfficeApplication(office, null, out print);
            string moniker = "!" + office + ":" + Guid.NewGuid().ToString("N");
            RunningTableUtil.AddObject(moniker, App);
            Dictionary<string, string> parameters = pairs.Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);
            parameters[UserInterfaceHostMessages.ReservedKeyOfficeApplicationROTMoniker] = moniker;
            parameters[UserInterfaceHostMessages.ReservedKeyOfficeApplicationName] = office;
            parameters[UserInterfaceHostMessages.ReservedKeyURLPath] = mode;
            if (office == "Excel")
                parameters[UserInterfaceHostMessages.ReservedKeyExcelAddress] = "Sheet1!B2";
            Host = new SmartClientHost(parameters);
            Container = (WizardContainer)ChartWizardTool.Content(Host);
            Navigator = (WizardNavigator)Container.CurrentView.Navigator;
            Container.Dock = DockStyle.Fill;
            _form.Controls.Add(Container);
            _form.Show();
            Pump(() => false, 300);
        }

        public ChartWizardController Controller { get { return (ChartWizardController)Navigator.Controller; } }

        public string View { get { return Navigator.CurrentState.CurrentView; } }

        public T Find<T>(string name) where T : Control
        {
            return (T)Container.CurrentView.Controls.Find(name, true).First();
        }

        /// <summary>Runs the message loop until done() holds (or the time is up); returns done().</summary>
        public static bool Pump(Func<bool> done, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        /// <summary>Answers the next message box with the button of that text; the test disposes the timer.</summary>
        public static IDisposable AnswerMessageBox(string button)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    Button yes = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == button);
                    if (yes != null)
                    {
                        timer.Stop();
                        yes.PerformClick();
                    }
                }
            };
            timer.Start();
            return timer;
        }

        public void Dispose()
        {
            // Replies of the chart service still on their way are delivered before the window goes.
            Pump(() => false, 500);
            _form.Dispose();
            File.Delete(Store);
        }
    }
}
