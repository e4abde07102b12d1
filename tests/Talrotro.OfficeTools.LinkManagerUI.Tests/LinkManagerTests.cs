/*
 * Tests the link manager's message processor the way the host drives it. Each test feeds
 * pipe-delimited command lines into a MessageProcessorViewModel bound to a DataMonitor. It then
 * checks the monitor's shapes, the messages raised outward (_sent), the answers paired with their
 * correlators (_answers) and the quit count. The constructor gives every test its own preferences
 * folder, sets the running mode and turns off recording before building the processor. Send and
 * WaitFor pump the current dispatcher, so work the processor queues runs on the test thread before
 * assertions. Dispose stops HelperTaskDispatcher so its background work ends with the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.Infrastructure.Preferences;
using Talrotro.OfficeTools.LinkManagerUI;
using Talrotro.OfficeTools.LinkManagerUI.Models;
using Talrotro.OfficeTools.LinkManagerUI.Utils;
using Talrotro.OfficeTools.LinkManagerUI.ViewModels;
using Xunit;

namespace Talrotro.OfficeTools.LinkManagerUI.Tests
{
    /// <summary>The host's side of the message processor, as LinkManagerUI joins them: messages in, what goes out recorded.</summary>
    public sealed class LinkManagerTests : IDisposable
    {
        /// <summary>
        /// Two shapes, two source files and three shape-to-file links. s1 links to both files, and
        /// its update names a.xlsx as current and b.xlsx as newer. s2 links only to a.xlsx, and its
        /// update keeps that file current. Fields are split by '|' and lines by '\n', the separator
        /// Send splits on.
        /// </summary>
        private const string Script =
            "addShape|s1|Chart 1|3|/none/s1.png\n" +
            "addShape|s2|Table 2|4|/none/s2.png\n" +
            "addSourceFile|/data/a.xlsx|bob|2020-01-01\n" +
            "addSourceFile|/data/b.xlsx|ann|2021-01-01\n" +
            "addShapeAndSourceFile|s1|/data/a.xlsx|/none/a.png|NotAccessible\n" +
            "addShapeAndSourceFile|s1|/data/b.xlsx|/none/b.png|NotAccessible\n" +
            "addShapeAndSourceFile|s2|/data/a.xlsx|/none/a2.png|NotAccessible\n" +
            "addShapeUpdate|s2|/data/a.xlsx|/data/a.xlsx|Current Link|Current\n" +
            "addShapeUpdate|s1|/data/a.xlsx|/data/b.xlsx|Newer Sources Found|Click For Action";

        private readonly DataMonitor _data = new DataMonitor();
        private readonly MessageProcessorViewModel _proc;
        /// <summary>
        /// Every outgoing message in the order raised. The handler locks the list so that additions
        /// from whichever thread raises the event don't interleave.
        /// </summary>
        private readonly List<string> _sent = new List<string>();
        /// <summary>
        /// Each answer paired with the correlator object passed in with its request. The request
        /// tests match on Item1 by reference, so correlators must be the same string instances the
        /// tests pass.
        /// </summary>
        private readonly List<Tuple<object, string>> _answers = new List<Tuple<object, string>>();
        private int _quits;

        public LinkManagerTests()
        {
            // The preferences file under $XDG_CONFIG_HOME (Mono's application data), not the user's.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "t001-" + Guid.NewGuid()));
            // An empty RecordingTraceFolder leaves command recording off.
            // RecordedHostMessagesPlayBack points it at a folder for one Send and then clears it
            // again.
            ApplicationProperties.GlobalProperties["RunningMode"] = "LinkManager";
            ApplicationProperties.GlobalProperties["RecordingTraceFolder"] = "";
            _proc = NewProcessor(_data);
        }

        /// <summary>
        /// Wires any DataMonitor's processor to the shared capture lists. The playback test can
        /// therefore build a second processor whose output still lands in _sent and _answers.
        /// </summary>
        private MessageProcessorViewModel NewProcessor(DataMonitor data)
        {
            var proc = new MessageProcessorViewModel(data);
            proc.OFC_OutgoingMessage += m => { lock (_sent) _sent.Add(m); };
            proc.OFC_IncomingResponseMessage += (c, m) => { lock (_answers) _answers.Add(Tuple.Create(c, m)); };
            proc.OFC_QuitApplication += () => _quits++;
            return proc;
        }

        public void Dispose()
        {
            HelperTaskDispatcher.Terminate();
        }

        /// <summary>
        /// Each line must be accepted, meaning OFC_IncomingMessage returns true, and the line
        /// itself is the failure message. RunPending then runs whatever the lines queued on the
        /// dispatcher, so the DataMonitor is up to date when Send returns.
        /// </summary>
        private void Send(string lines)
        {
            foreach (string line in lines.Split('\n'))
                Assert.True(_proc.OFC_IncomingMessage(line), line);
            Dispatcher.CurrentDispatcher.RunPending();
        }

        /// <summary>
        /// Polls up to 100 times with 50 ms sleeps, pumping the dispatcher each round, which gives
        /// about five seconds. The final assertion makes a timeout fail the test rather than pass
        /// silently.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(50);
                Dispatcher.CurrentDispatcher.RunPending();
            }
            Assert.True(condition());
        }

        [Fact]
        public void HostMessagesLoadShapesFilesAndOneUpdatePerShape()
        {
            // Repeats s1's addShape and adds a.xlsx again in upper case. The assertions check that
            // s1 still has one update, two source files and the same a.xlsx object as its current
            // file.
            Send(Script + "\naddShape|s1|Chart 1|3|/none/s1.png\naddSourceFile|/DATA/A.XLSX|bob|2020-01-01");

            Assert.Equal(2, _data.ShapeUpdatesCollection.Count);
            ShapeUpdate update = _data.getShapeUpdate("s1");
            Assert.Equal("Chart 1", update.ShapeRef.ShapeName);
            Assert.Equal(3, update.ShapeRef.SlideNumber);
            Assert.Equal("/data/b.xlsx", update.NewFile.SourceFile.FullPath);
            Assert.Equal(2, _data.getSourceFileListForShapeID("s1").Count);
            Assert.Same(_data.getSourceFile("/data/a.xlsx"), update.CurrentFile.SourceFile);
        }

        [Fact]
        public void UpdatedStatusSetsTheLinkStateAndClosesWhenThePreferenceSaysSo()
        {
            PreferencesManager.Instance.Preferences.LinkManagerPreferences.HideFormAfterCompletion = true;
            // The host's Updated status shows on the shape as LinkState.ChangedTo. setWorkerStatus
            // stores its text as given.
            Send(Script + "\nsetShapeUpdateStatus|s1|Updated\nsetWorkerStatus|Linking");

            Assert.Equal(LinkState.ChangedTo, _data.getShapeUpdate("s1").CurrentLinkState);
            Assert.Equal("Linking", _data.WorkerStatus);
            // With the close preference on, setCloseFormAfterCompletion quits only while the user
            // hasn't engaged the form. The first send leaves _quits at 0 and the second raises it
            // to 1.
            _data.UserHasEngagedTheForm = true;
            Send("setCloseFormAfterCompletion|true");
            Assert.Equal(0, _quits);
            _data.UserHasEngagedTheForm = false;
            Send("setCloseFormAfterCompletion|true");
            Assert.Equal(1, _quits);
        }

        [Fact]
        public void ListScreenSortsRowsAndItsCommandsReachTheHost()
        {
            Send(Script);
            // Built after Script so it reads the loaded shapes. Rows come out ordered by shape
            // name, so AllShapes[1] is s2 ("Table 2").
            var list = new ShapeUpdateListViewModel(_data);

            Assert.Equal(new[] { "Chart 1", "Table 2" }, list.AllShapes.Select(r => r.ShapeName));
            // Locking s2 sends doSetLockShapeUpdates first. Updating all to newest then sends
            // doUpdateShape only for s1, whose update names a different file, and marks s1
            // Updating.
            list.AllShapes[1].ToggleLockUpdateCommand.Execute(null);
            list.UpdateAllToNewestCommand.Execute(null);
            Assert.Equal(new[] { "doSetLockShapeUpdates|s2|true", "doUpdateShape|s1|/data/b.xlsx" }, _sent);
            Assert.Equal(ShapeUpdateStatus.Updating, _data.getShapeUpdate("s1").CurrentShapeUpdateStatus);
            // A locked row that the host set updating waits for action again once it is unlocked.
            Send("setShapeUpdateStatus|s2|Updating");
            list.AllShapes[1].ToggleLockUpdateCommand.Execute(null);
            Assert.Equal(ShapeUpdateStatus.ClickForAction, _data.getShapeUpdate("s2").CurrentShapeUpdateStatus);
        }

        [Fact]
        public void SetSourceScreenRefusesAnInvalidMaskAndSearchesAFolder()
        {
            Send(Script);
            // A set-source screen for s1 whose folder search starts at /data/more.
            var setSource = new ShapeUpdateSetSourceViewModel(_data.getShapeUpdate("s1"), _data);
            setSource.CurrentSourceFileSearchPath = "/data/more";

            // The "*.txt" mask is refused with an exception and leaves the add command disabled.
            // "*.xlsx" is accepted, and the command sends shape id, folder and mask in
            // doAddNewFilesToForm.
            Assert.Throws<ApplicationException>(() => setSource.CurrentSourceFileSearchMask = "*.txt");
            Assert.False(setSource.DoAddMoreFilesCommand.CanExecute(null));
            setSource.CurrentSourceFileSearchMask = "*.xlsx";
            setSource.DoAddMoreFilesCommand.Execute(null);
            Assert.Contains("doAddNewFilesToForm|s1|/data/more|*.xlsx|False|true", _sent);
        }

        [Fact]
        public void ThumbnailsAreRenderedInTheBackgroundAndCached()
        {
            // Writes a real 20×10 PNG so the thumbnail path exists. The extra link line then
            // refers to that file with state Valid.
            string png = Path.Combine(Path.GetTempPath(), "lm-thumb-" + Guid.NewGuid() + ".png");
            using (var bitmap = new System.Drawing.Bitmap(20, 10))
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            Send(Script + "\naddShapeAndSourceFile|s2|/data/b.xlsx|" + png + "|Valid");

            // The cache fills in the background, so the test polls with dispatcher pumping. The
            // file is removed only after the cache holds it.
            WaitFor(() => RuntimeResourceCache.GetResource(png) != null);
            File.Delete(png);
        }

        [Fact]
        public void ScreensArePushedForASourceAndPoppedBackThenQuit()
        {
            Send(Script);
            // Handlers record pushed pages, back navigations and pops. Quitting is approved
            // through the monitor's MayQuitSafely.
            var main = new MainPageViewModel { dataMonitor = _data };
            var pages = new List<ViewModelBase>();
            int backs = 0, quits = 0;
            main.NavigateToPage += pages.Add;
            main.NavigatePageBack += () => backs++;
            main.PopView += p => quits++;
            main.ApproveQuitApplication = () => _data.MayQuitSafely;
            // Pushes the list screen, which becomes the first entry in pages.
            main.prepareInitialView();

            var list = (ShapeUpdateListViewModel)main.CurrentContentViewModel;
            // Proceeding on "Chart 1" pushes a set-source screen. Exiting it goes back one page to
            // the same list object, and exiting the list raises PopView once.
            list.AllShapes[0].ProceedCommand.Execute(null);
            var setSource = Assert.IsType<ShapeUpdateSetSourceViewModel>(main.CurrentContentViewModel);
            setSource.ExitViewCommand.Execute(null);
            Assert.Same(list, main.CurrentContentViewModel);
            list.ExitViewCommand.Execute(null);
            Assert.Equal(new ViewModelBase[] { list, setSource }, pages);
            Assert.Equal(1, backs);
            Assert.Equal(1, quits);
        }

        [Fact]
        public void ClosingAnswersOnlyTheRequestStillPending()
        {
            // A request is closed out first. A second request gets 200 ms to start before a "late"
            // one is queued and everything is closed again.
            _proc.OFC_IncomingRequestMessage("excel", "createNewExcelInstance|nokillzombies");
            _proc.closeOutstandingTasks();
            _proc.OFC_IncomingRequestMessage("pending", "loadExcelWorkbook|0|/data/a.xlsx");
            Thread.Sleep(200);
            _proc.OFC_IncomingRequestMessage("late", "wait|5");
            _proc.closeOutstandingTasks();

            // Each earlier request is answered exactly once, the late one is answered "false", and
            // no answer carries a null correlator.
            Assert.Single(_answers, a => a.Item1 == (object)"excel");
            Assert.Single(_answers, a => a.Item1 == (object)"pending");
            Assert.Equal("false", _answers.Single(a => a.Item1 == (object)"late").Item2);
            Assert.DoesNotContain(_answers, a => a.Item1 == null);
        }

        [Fact]
        public void ExcelRequestsAreAnsweredThroughTheirCorrelator()
        {
            // Known requests return true and unknown ones false, yet all three get an answer.
            // Answers arrive asynchronously, hence WaitFor: "true" for wait|0, an empty string for
            // killExcelZombies, "false" for the unknown request.
            Assert.True(_proc.OFC_IncomingRequestMessage("c1", "wait|0"));
            Assert.True(_proc.OFC_IncomingRequestMessage("c2", "killExcelZombies"));
            Assert.False(_proc.OFC_IncomingRequestMessage("c3", "noSuchRequest"));

            WaitFor(() => _answers.Count == 3);
            Assert.Contains(Tuple.Create((object)"c1", "true"), _answers);
            Assert.Contains(Tuple.Create((object)"c2", ""), _answers);
            Assert.Contains(Tuple.Create((object)"c3", "false"), _answers);
        }

        [Fact]
        public void RecordedHostMessagesPlayBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "lm-rec-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            // The recording folder is set only around this Send. The trailing quit line ends the
            // recorded session, which lands in LinkMgrCmdRec.txt.
            ApplicationProperties.GlobalProperties["RecordingTraceFolder"] = folder;
            Send(Script + "\nquit");
            ApplicationProperties.GlobalProperties["RecordingTraceFolder"] = "";

            var replayed = new DataMonitor();
            // A fresh DataMonitor and processor replay the recording through a loadFile message.
            // Playback finishes asynchronously, so WaitFor waits for both shape updates.
            Assert.True(NewProcessor(replayed).OFC_IncomingMessage("loadFile|" + Path.Combine(folder, "LinkMgrCmdRec.txt")));
            WaitFor(() => replayed.ShapeUpdatesCollection.Count == 2);
            Assert.Equal("/data/b.xlsx", replayed.getShapeUpdate("s1").NewFile.SourceFile.FullPath);
            Directory.Delete(folder, true);
        }
    }
}
