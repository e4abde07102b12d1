using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Talrotro.OfficeTools.DocumentTemplateTool;
using Talrotro.TemplateServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talrotro.OfficeTools.DocumentTemplateTool.Tests
{
    /// <summary>
    /// The stand-in template services on a free loopback port, and the settings that point the
    /// tool at them (proxy, terminal INI, SmartClient apps, favourites folder, Excel on PATH, user registry).
    /// </summary>
    static class Services
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "t005-" + Process.GetCurrentProcess().Id);
        public static readonly string ExcelLog = Path.Combine(Dir, "excel.log");
        public static readonly TemplateServer Server;

        static Services()
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Dir);
            // Mono's user registry (~/.mono/registry; MONO_REGISTRY_PATH moves only the machine's) in Dir, before a key opens.
            typeof(Microsoft.Win32.Registry).Assembly.GetType("Microsoft.Win32.KeyHandler")?.GetField("user_store", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.SetValue(null, Path.Combine(Dir, "registry"));
            Server = new TemplateServer(0, Path.Combine(bin, "data"));
            var ini = Path.Combine(Dir, "terminal.ini");
            File.WriteAllText(ini, "[Terminal]\nPublicProxy=" + Server.Url + "\n");
            Environment.SetEnvironmentVariable("TALROTRO_HFN_PROXY", Server.Url + "/");
            Environment.SetEnvironmentVariable("TALROTRO_TERMINAL_INI", ini);
            Environment.SetEnvironmentVariable("TALROTRO_SMARTCLIENT_APPS", Path.Combine(bin, "data", "smartclient"));
            Environment.SetEnvironmentVariable("TALROTRO_FAVORITES_DIR", Path.Combine(Dir, "favorites"));
            Environment.SetEnvironmentVariable("TALROTRO_EXCEL_LOG", ExcelLog);
            var excel = Path.Combine(Dir, "excel");
            Directory.CreateDirectory(excel);
            File.Copy(Path.Combine(bin, "excel", "EXCEL.EXE"), Path.Combine(excel, "EXCEL.EXE"), true);
            Process.Start("chmod", "+x " + Path.Combine(excel, "EXCEL.EXE")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", excel + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>A model loaded from the template service, as the dialog loads it.</summary>
        public static DocTemplateModel LoadedModel()
        {
            var model = new DocTemplateModel();
            model.SelectedTemplateChanged += t => { };
            model.TemplateHeirarchy = model.ImportTemplateHierarchy(CultureInfo.InvariantCulture);
            return model;
        }

        static readonly System.Collections.Concurrent.BlockingCollection<Action> UiWork = new System.Collections.Concurrent.BlockingCollection<Action>();

        /// <summary>
        /// Runs UI code on the one UI thread of the tests (an STA thread with a WinForms
        /// synchronization context; Mono's context marshals through one control, so one thread).
        /// </summary>
        public static void OnUiThread(Action action)
        {
            lock (UiWork)
            {
                if (UiThread == null)
                {
                    UiThread = new Thread(() =>
                    {
                        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                        foreach (var work in UiWork.GetConsumingEnumerable()) work();
                    }) { IsBackground = true };
                    UiThread.SetApartmentState(ApartmentState.STA);
                    UiThread.Start();
                }
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                UiWork.Add(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw new Exception("UI thread failed", error);
        }

        static Thread UiThread;

        public static void PumpUntil(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.ElapsedMilliseconds > 20000) throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true)[0];
        }
    }
}
