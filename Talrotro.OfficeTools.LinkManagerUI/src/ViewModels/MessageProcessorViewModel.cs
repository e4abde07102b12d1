/*
 * Connects the host application to the link-manager WPF UI through pipe-delimited text messages.
 * Notification messages are split into tokens, optionally recorded to a playback file, and applied
 * to the shared DataMonitor on the UI dispatcher; ShapeUpdate property changes made in the UI
 * travel back out as pipe-delimited messages through OFC_OutgoingMessage. Request messages carry a
 * correlator, and most run on a background thread that drives an Excel instance through COM,
 * ending with onIncomingResponseMessage for that correlator. Excel instances found under the host
 * moniker can be killed as zombies, and closeOutstandingTasks waits for or aborts the last job at
 * shutdown. Thumbnails are decoded off the UI thread and stored in RuntimeResourceCache.
 */
namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels
{
    using System;
    using System.IO;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.Collections;
    using System.Runtime.Remoting;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using Excel = Microsoft.Office.Interop.Excel;
    using Drawing = System.Drawing;
    using Models;
    using System.Collections.Concurrent;
    using System.Threading;
    using System.Text;
    using System.Diagnostics;
    using OfficeTools.Common;
    using Util = Talrotro.Util;
    using System.Collections.ObjectModel;
    using DataModel;
    using Talrotro.OfficeTools.LinkManagerUI.Utils;
    using Window = Microsoft.Office.Interop.Excel.Window;
    using LinkState = Talrotro.OfficeTools.DataModel.LinkState;
    using NLog;
    using OfficeTools.Infrastructure.ComShim;

    /// <summary>
    /// Must be constructed on the UI thread, because the constructor captures the calling thread's
    /// dispatcher and every model change is later marshalled to it.
    /// </summary>
    class MessageProcessorViewModel : ViewModelBase, OFC_MessagingInterface
    {
        private static readonly NLog.Logger LOGGER = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared model that all incoming commands mutate; its PropertyChanged event drives the
        /// outgoing messages.
        /// </summary>
        private readonly DataMonitor _dataMonitor;
        private Dispatcher _myDispatcher = null;
        private FileStream _cmdLog = null;
        /// <summary>
        /// Window handle of the Excel instance started by createnewexcelinstance; non-forced
        /// KillExcelZombies spares the instance with this handle, and it stays 0 until one is
        /// created.
        /// </summary>
        private long hwndOfCachedInstance = 0;
        /// <summary>
        /// Holds only the most recent request's thread; a new request replaces the reference, so
        /// closeOutstandingTasks sees only the last one.
        /// </summary>
        private Thread backgroundExcelThread = null;
        /// <summary>
        /// Command word of the latest request, which closeOutstandingTasks uses to decide between
        /// joining and aborting the background thread.
        /// </summary>
        private string lastRequestReceived = "None";
        /// <summary>
        /// Makes CheckInitCmdLogging read the global property once; later changes to
        /// RecordingTraceFolder are ignored.
        /// </summary>
        private bool logginInitialized = false;
        private string RecordingTraceFolder = "";
        /// <summary>
        /// Tuple&lt;string, string&gt; pairs of (original .emf path, copy in the trace folder),
        /// queued by addCmdLogEntry and copied in stopCmdLogging.
        /// </summary>
        private ArrayList RecordingMoveFilesList = new ArrayList();
        /// <summary>
        /// Marker written into recorded paths in place of their directory; loadfile replaces it
        /// with the folder of the file being played back.
        /// </summary>
        private const String PLAYBACK_FOLDER = "[PLAYBACKFOLDER]";
        private const String PLAYBACK_FILE = "LinkMgrCmdRec.txt";

		/// <summary>
		/// Correlator of the request still waiting for its response; closeOutstandingTasks answers
		/// it with "false" if it is still set at shutdown.
		/// </summary>
		object lastRequestCorrelator = null;

        public MessageProcessorViewModel(DataMonitor dataMonitor)
            : base()
        {

            _dataMonitor = dataMonitor;
            // The handler acts only on events whose sender is exactly a ShapeUpdate; other events
            // are just passed to the base class.
            _dataMonitor.PropertyChanged += OnContentPropertyChanged;
            _myDispatcher = Dispatcher.CurrentDispatcher;

        }

        /// <summary>
        /// Turns recording on lazily, the first time a message is logged, and only when the global
        /// property RecordingTraceFolder exists and is non-empty.
        /// </summary>
        private void CheckInitCmdLogging()
        {

            if (!logginInitialized)
            {

                // The flag is set before the lookup, so a missing property or a failed file
                // creation is not retried on later calls.
                logginInitialized = true;
                Object o = "";
                if (ApplicationProperties.GlobalProperties.TryGetValue("RecordingTraceFolder", out o))
                {

                    RecordingTraceFolder = (string)o;
                    if (RecordingTraceFolder != "")
                    {

                        // For example, folder C:\rec gives C:\rec\LinkMgrCmdRec.txt;
                        // FileMode.Create overwrites an earlier recording in that folder.
                        string fname = RecordingTraceFolder + "\\" + PLAYBACK_FILE;
                        if (_cmdLog == null)
                        {

                            _cmdLog = new FileStream(fname, FileMode.Create);

                            // The header lines begin with '#', so loadfile skips them during
                            // playback.
                            byte[] out_ba = UTF8Encoding.UTF8.GetBytes("\r\n\r\n####" + DateTime.Now.ToString() + "\r\n####===================================\r\n");
                            _cmdLog.Write(out_ba, 0, out_ba.GetLength(0));

                        }

                    }

                }

            }

        }

        /// <summary>
        /// Copies the queued .emf files into the trace folder and closes the recording. Setting
        /// _cmdLog to null makes repeated calls from quit, closeOutstandingTasks and OnDispose
        /// harmless.
        /// </summary>
        private void stopCmdLogging()
        {

            if (_cmdLog != null)
            {
                // Each .emf is copied at stop time, so the trace holds its content as it is when
                // recording ends. A failed copy is logged and skipped; File.Copy fails when the
                // destination already exists.
                foreach (Tuple<string, string> filemap in RecordingMoveFilesList)
                {
                    try
                    {
                        File.Copy(filemap.Item1, filemap.Item2);
                    }
                    catch (Exception ex)
                    {
                        LOGGER.Error(ex.Message);
                    }
                }

                _cmdLog.Close();
                _cmdLog = null;
            }

        }

        /// <summary>
        /// Appends one message per line to the recording. It does nothing when recording is off or
        /// the message is empty.
        /// </summary>
        private void addCmdLogEntry(string message)
        {
            CheckInitCmdLogging();
            if (_cmdLog != null && message.Length > 0)
            {

                // Image paths are rewritten so the recording can be replayed from its own folder.
                // For example, addShape|S1|a|3|C:\tmp\a.emf becomes
                // addShape|S1|a|3|[PLAYBACKFOLDER]\a.emf| and C:\tmp\a.emf is queued for copying.
                if ((message.IndexOf(".emf", StringComparison.InvariantCultureIgnoreCase) >= 0) || (message.IndexOf(".png", StringComparison.InvariantCultureIgnoreCase) >= 0))
                {

                    char[] sep = { '|' };
                    string[] tokens = message.Split(sep);
                    message = "";
                    foreach (string token in tokens)
                    {

                        String rewritten_token = token;
                        // A .png is copied into the trace folder right away, whereas a .emf is
                        // only queued. A token containing both extensions is treated as .png.
                        if (token.IndexOf(".png", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {

                            string fn = Path.GetFileName(token);

                            // A bare file name equals its own token, so only tokens that carry a
                            // directory are copied and rewritten.
                            if (fn.CompareTo(token) != 0)
                            {
                                try
                                {
                                    File.Copy(token, RecordingTraceFolder + "\\" + fn);
                                }
                                catch (Exception ex)
                                {
                                    LOGGER.Error(ex.Message);
                                }
                                rewritten_token = PLAYBACK_FOLDER + "\\" + fn;
                            }

                        }
                        else if (token.IndexOf(".emf", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {

                            string fn = Path.GetFileName(token);
                            if (fn.CompareTo(token) != 0)
                            {
                                RecordingMoveFilesList.Add((Tuple.Create(token, RecordingTraceFolder + "\\" + fn)));
                                rewritten_token = PLAYBACK_FOLDER + "\\" + fn;
                            }

                        }

                        // Each token gets a trailing '|', so a rewritten message ends with an
                        // extra empty field when it is split again on playback.
                        message = message + (rewritten_token + "|");

                    }

                }

                byte[] out_ba = UTF8Encoding.UTF8.GetBytes(message + "\r\n");
                _cmdLog.Write(out_ba, 0, out_ba.GetLength(0));
                // The stream is flushed after every entry, so the recording up to the last message
                // survives an abrupt exit.
                _cmdLog.Flush();
            }

        }

		#region "Quit Application"

		/// <summary>
		/// Raised when a status change completes the form's work and the auto-close conditions
		/// hold; see setshapeupdatestatus and setcloseformaftercompletion.
		/// </summary>
		public event OFC_QuitApplicationHandler OFC_QuitApplication;

		public bool OFC_ApproveQuitApplication()
		{

			return true;
			
		}

		#endregion

		#region "Outgoing Messages"

		public event OFC_OutgoingMessageHandler OFC_OutgoingMessage;

		/// <summary>
		/// Sends a message to the host. It is a no-op when nothing is subscribed.
		/// </summary>
		public void onOutgoingMessage(string msg)
		{

			if (OFC_OutgoingMessage != null)
			{

				OFC_OutgoingMessage(msg);

			}

		}
		#endregion

		#region "Incoming Messages"


		public event OFC_IncomingResponseMessageHandler OFC_IncomingResponseMessage;

		public void onIncomingResponseMessage(object correlator, string msg)
		{
			// Clears lastRequestCorrelator only if it still refers to this correlator, so a late
			// response to an older request leaves a newer pending request in place.
			Interlocked.CompareExchange(ref lastRequestCorrelator, null, correlator);

			if (OFC_IncomingResponseMessage != null)
			{

				OFC_IncomingResponseMessage(correlator, msg);

			}

		}

		#endregion

		/// <summary>
		/// Converts three ShapeUpdate property changes into outgoing commands. For example, a
		/// NewFile change on shape 7 pointing at C:\A\B.xlsx sends doUpdateShape|7|c:\a\b.xlsx,
		/// with the path lower-cased.
		/// </summary>
		public override void OnContentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{

			if ((e.PropertyName.CompareTo("NewFile") == 0) && (sender.GetType() == typeof(ShapeUpdate)))
			{

				ShapeUpdate shapeUpdate = (ShapeUpdate)sender;
				onOutgoingMessage("doUpdateShape|" + shapeUpdate.ShapeRef.ShapeID + "|" + shapeUpdate.NewFile.SourceFile.FullPath.ToLower());

			}
			else if ((e.PropertyName.CompareTo("CurrentSourceFileSearchMask") == 0) && (sender.GetType() == typeof(ShapeUpdate)))
			{

				ShapeUpdate shapeUpdate = (ShapeUpdate)sender;
				// Sends the shape ID, search path, search mask, the subfolder flag as True or
				// False, and a fixed "true" as the last field.
				onOutgoingMessage("doAddNewFilesToForm|" + shapeUpdate.ShapeRef.ShapeID + "|" + shapeUpdate.CurrentSourceFileSearchPath + "|" + shapeUpdate.CurrentSourceFileSearchMask + "|" + shapeUpdate.IncludeSubfoldersInCurrentSearch.ToString() + "|true");

			}
			else if ((e.PropertyName.CompareTo("IsLockedForUpdates") == 0) && (sender.GetType() == typeof(ShapeUpdate)))
			{

				ShapeUpdate shapeUpdate = (ShapeUpdate)sender;
				if (shapeUpdate.IsLockedForUpdates)
				{
					onOutgoingMessage("doSetLockShapeUpdates|" + shapeUpdate.ShapeRef.ShapeID + "|true");
				}
				else
				{
					onOutgoingMessage("doSetLockShapeUpdates|" + shapeUpdate.ShapeRef.ShapeID + "|false");
				}

			}
			base.OnContentPropertyChanged(sender, e);

		}

		/// <summary>
		/// Notification entry point. It returns false when the application is quitting or the
		/// command word is not recognized. Most commands only queue their work on the UI dispatcher
		/// and return immediately.
		/// </summary>
		public bool OFC_IncomingMessage(string message)
		{
			bool res = true;
			char[] sep = { '|' };
			string[] tokens = message.Split(sep);

			if (InProcessOfQuitting)
			{
				return false;
			}
			// Logging happens before the command is matched, so unrecognized commands are recorded
			// too.
			addCmdLogEntry(message);

			if (tokens[0].ToLower().CompareTo("addshape") == 0)
			{

				// Format addShape|id|x|slide|thumbnail: tokens 1, 2 and 4 go to Shape.Create
				// unchanged, and unparseable slide text becomes 0.
				_myDispatcher.BeginInvoke(new System.Action(() =>
				{

					int slideNumber = 0;
					int.TryParse(tokens[3], out slideNumber);
					_dataMonitor.addShape(Shape.Create(tokens[1], tokens[2], slideNumber, tokens[4]));
					// For C:\x\a.EMF, lower-casing finds ".emf" at Length - 4, so loading the
					// thumbnail starts as soon as the shape is added.
					if (tokens[4].ToLower().LastIndexOf(".emf") == (tokens[4].Length - 4))
					{

						BeginLoadingImage(tokens[4]);

					}


				}));

			}
			else if (tokens[0].ToLower().CompareTo("addsourcefile") == 0)
			{

				_myDispatcher.BeginInvoke(new System.Action(() =>
				{
					try
					{

						bool inMemory = false;
						// The optional fifth field is the in-memory flag and defaults to false.
						// DateTime.Parse uses the current culture, and a parse failure is logged.
						if (tokens.Length > 4)
						{
							bool.TryParse(tokens[4], out inMemory);
						}
						_dataMonitor.addSourceFile(SourceFile.Create(tokens[1], tokens[2], DateTime.Parse(tokens[3]), inMemory));

					}
					catch (Exception e)
					{
						LOGGER.LogException(LogLevel.Error, message, e);
						res = false;
					}
				}));

			}
			else if (tokens[0].ToLower().CompareTo("addshapeandsourcefile") == 0)
			{
				_myDispatcher.BeginInvoke(new System.Action(() =>
				{
					try
					{

						// Links a shape and a source file that are already known, looked up by
						// shape ID and file path. The thumbnail in tokens[3] is loaded only if the
						// status parses as Valid.
						Shape shape = _dataMonitor.getShape(tokens[1]);
						SourceFile SourceFile = _dataMonitor.getSourceFile(tokens[2]);

						ShapeAndSourceFileValidationStatus status = ShapeAndSourceFileValidationStatusToStringConverter.Parse(tokens[4]);
						_dataMonitor.addShapeAndSourceFile(ShapeAndSourceFile.Create(shape, SourceFile, tokens[3], status));
						if (status == ShapeAndSourceFileValidationStatus.Valid)
						{

							BeginLoadingImage(tokens[3]);

						}
					}
					catch (Exception e)
					{
						LOGGER.LogException(LogLevel.Error, message, e);
						res = false;
					}
				}));

			}
			else if (tokens[0].ToLower().CompareTo("setsourcefileowner") == 0)
			{
				_myDispatcher.BeginInvoke(new System.Action(() =>
				{
					try
					{
						SourceFile SourceFile = _dataMonitor.getSourceFile(tokens[1]);

						// The owner is changed only when the source file is known.
						if ((SourceFile != null) && (tokens[2] != null))
						{
							SourceFile.Owner = tokens[2];
						}
					}
					catch (Exception e)
					{
						LOGGER.LogException(LogLevel.Error, message, e);
						res = false;
					}
				}));
			}
			else if (tokens[0].ToLower().CompareTo("addshapeupdate") == 0)
			{
				// Format: shapeId|oldFilePath|newFilePath|linkState|updateStatus, then optional
				// searchPath, searchMask and locked flag. The same shape ID is used to look up
				// both file pairs.
				_myDispatcher.BeginInvoke(new System.Action(() =>
				{
					try
					{

						Shape shape = _dataMonitor.getShape(tokens[1]);
						ShapeAndSourceFile oldFile = _dataMonitor.getShapeAndSourceFile(tokens[1], tokens[2]);
						ShapeAndSourceFile newFile = _dataMonitor.getShapeAndSourceFile(tokens[1], tokens[3]);
						ObservableCollection<ShapeAndSourceFile> fileCollection = _dataMonitor.getSourceFileListForShapeID(shape.ShapeID);
						LinkState state = LinkStateToStringConverter.Parse(tokens[4]);
						ShapeUpdateStatus status = ShapeUpdateStatusToStringConverter.Parse(tokens[5]);
						string searchPath = "";
						string searchMask = "";
						bool isLockedForUpdates = false;
						// Trailing fields that are absent keep their defaults: empty path, empty
						// mask, unlocked.
						if (tokens.Length > 6)
						{
							searchPath = tokens[6];
						}
						if (tokens.Length > 7)
						{
							searchMask = tokens[7];
						}
						if (tokens.Length > 8)
						{
							bool.TryParse(tokens[8], out isLockedForUpdates);
						}

						_dataMonitor.addShapeUpdate(new ShapeUpdate(shape, oldFile, newFile, fileCollection, state, status, searchPath, searchMask, isLockedForUpdates));

						// Logging "\r\n" writes a blank line after the message; playback skips
						// blank lines, so they only separate entries visually.
						addCmdLogEntry("\r\n");
					}
					catch (Exception e)
					{
						LOGGER.LogException(LogLevel.Error, message, e);
						res = false;
					}

					// Makes WPF re-evaluate CanExecute for bound commands now that the model has
					// changed.
					System.Windows.Input.CommandManager.InvalidateRequerySuggested();
				}));
			}
			else if (tokens[0].ToLower().CompareTo("setshapeupdatestatus") == 0)
			{
				_myDispatcher.BeginInvoke(new System.Action(() =>
				{
					try
					{

						Shape shape = _dataMonitor.getShape(tokens[1]);
						ShapeUpdateStatus status = ShapeUpdateStatusToStringConverter.Parse(tokens[2]);
						ShapeUpdate shapeUpdate = _dataMonitor.getShapeUpdate(shape.ShapeID);
						shapeUpdate.CurrentShapeUpdateStatus = status;
						// When a shape finishes updating, DealMavenReady becomes
						// DealMavenConverted. Otherwise the state becomes CurrentLink if the
						// current file is the new file, and ChangedTo if it is not.
						if (status == ShapeUpdateStatus.Updated)
						{

							if (shapeUpdate.CurrentLinkState == LinkState.DealMavenReady)
							{

								shapeUpdate.CurrentLinkState = LinkState.DealMavenConverted;

							}
							else if (shapeUpdate.CurrentFile == shapeUpdate.NewFile)
							{

								shapeUpdate.CurrentLinkState = LinkState.CurrentLink;

							}
							else
							{

								shapeUpdate.CurrentLinkState = LinkState.ChangedTo;

							}

						}
						addCmdLogEntry("\r\n");


						System.Windows.Input.CommandManager.InvalidateRequerySuggested();

						// Auto-close fires only if the user never engaged the form, closing after
						// completion is requested, and the monitor allows quitting. The same check
						// follows setcloseformaftercompletion, so whichever message arrives last
						// can trigger it.
						if ((!_dataMonitor.UserHasEngagedTheForm) && (_dataMonitor.CloseFormAfterCompletion) && (_dataMonitor.MayQuitSafely))
						{

							if (OFC_QuitApplication != null)
							{

								OFC_QuitApplication();

							}

						}
					}
					catch (Exception e)
					{
						LOGGER.LogException(LogLevel.Error, message, e);
						res = false;
					}
				}));
			}

			else if (tokens[0].ToLower().CompareTo("setshapeupdatefileswarning") == 0)
			{
				_myDispatcher.BeginInvoke(new System.Action(() =>
				{
					try
					{

						Shape shape = _dataMonitor.getShape(tokens[1]);

						// Stores the warning text shown about the file browser contents for that
						// shape.
						_dataMonitor.getShapeUpdate(shape.ShapeID).FileBrowserContentsWarning = tokens[2];

						addCmdLogEntry("\r\n");
					}
					catch (Exception e)
					{
						LOGGER.LogException(LogLevel.Error, message, e);
						res = false;
					}
				}));
			}

			else if (tokens[0].ToLower().CompareTo("setshapeupdatelinkstate") == 0)
			{
				_myDispatcher.BeginInvoke(new System.Action(() =>
				{
					try
					{

						Shape shape = _dataMonitor.getShape(tokens[1]);
						LinkState state = LinkStateToStringConverter.Parse(tokens[2]);
						_dataMonitor.getShapeUpdate(shape.ShapeID).CurrentLinkState = state;

						addCmdLogEntry("\r\n");
					}
					catch (Exception e)
					{
						LOGGER.LogException(LogLevel.Error, message, e);
						res = false;
					}

					System.Windows.Input.CommandManager.InvalidateRequerySuggested();
				}));
			}
			else if (tokens[0].ToLower().CompareTo("setshapeandsourcefilevalidationstatus") == 0)
			{
				_myDispatcher.BeginInvoke(new System.Action(() =>
				{
					try
					{

						// Format: shapeId|filePath|status. The status is parsed before the lookup,
						// so bad status text fails before anything changes.
						ShapeAndSourceFileValidationStatus newStatus = ShapeAndSourceFileValidationStatusToStringConverter.Parse(tokens[3]);
						ShapeAndSourceFile shapeAndSourceFile = _dataMonitor.getShapeAndSourceFile(tokens[1], tokens[2]);
						// On the first change from StillValidating to Valid, every other
						// ShapeUpdate that does not yet list this file is asked for its status
						// with the file.
						if ((shapeAndSourceFile.ValidationStatus == ShapeAndSourceFileValidationStatus.StillValidating)
								&& (newStatus == ShapeAndSourceFileValidationStatus.Valid))
						{
							// We have just learned that this thing is valid...
							// This presents an opportunity to fetch the EMF & EMF statuses for any new SourceFiles that may be present in the dropdown ..
							foreach (ShapeUpdate shapeUpdate in _dataMonitor.ShapeUpdatesCollection)
							{
								ShapeAndSourceFile shapeAndSourceFile2 = _dataMonitor.getShapeAndSourceFile(shapeUpdate.ShapeRef.ShapeID, shapeAndSourceFile.SourceFile.FullPath); // tests whether this shape already knows about the selfsame file
								// The monitor signals an unknown shape/file pair with the
								// NullShapeAndSourceFile sentinel, so the check is an identity
								// test against it.
								if (shapeAndSourceFile2 == DataMonitor.NullShapeAndSourceFile)
								{

									// Asking this shapeUpdate for the status of this new file ...
									OFC_OutgoingMessage("GetEmfLinkStatusForNewFile|" + shapeUpdate.ShapeRef.ShapeID + "|" + shapeAndSourceFile.SourceFile.FullPath);

								}

							}

						}
						shapeAndSourceFile.ValidationStatus = newStatus;
						// The cached thumbnail is removed before a new load is queued, so an image
						// from the earlier validation state is not kept.
						InvalidateCachedImageIfLoaded(shapeAndSourceFile.ThumbnailPath);

						if (newStatus == ShapeAndSourceFileValidationStatus.Valid)
						{

							BeginLoadingImage(shapeAndSourceFile.ThumbnailPath);

						}


						addCmdLogEntry("\r\n");
					}
					catch (Exception e)
					{
						LOGGER.LogException(LogLevel.Error, message, e);
						res = false;
					}
				}));
			}

			else if (tokens[0].ToLower().CompareTo("setworkerstatus") == 0)
			{
				_myDispatcher.BeginInvoke(new System.Action(() =>
				{
					try
					{

						// A message with no text field clears the worker status.
						if (tokens.Length > 1)
						{

							_dataMonitor.WorkerStatus = tokens[1];

						}
						else
						{

							_dataMonitor.WorkerStatus = "";

						}

					}
					catch (Exception e)
					{
						LOGGER.LogException(LogLevel.Error, message, e);
						res = false;
					}
				}));
			}
			else if (tokens[0].ToLower().CompareTo("setcloseformaftercompletion") == 0)
			{
				_myDispatcher.BeginInvoke(new System.Action(() =>
				{
					try
					{

						// With no argument the flag becomes true; an unparseable argument leaves
						// val false.
						if (tokens.Length > 1)
						{

							bool val = false;
							bool.TryParse(tokens[1], out val);
							_dataMonitor.CloseFormAfterCompletion = val;

						}
						else
						{
							
							_dataMonitor.CloseFormAfterCompletion = true;

						}

						if ((!_dataMonitor.UserHasEngagedTheForm) && (_dataMonitor.CloseFormAfterCompletion) && (_dataMonitor.MayQuitSafely))
						{

							if (OFC_QuitApplication != null)
							{

								OFC_QuitApplication();

							}

						}


					}
					catch (Exception e)
					{
						LOGGER.LogException(LogLevel.Error, message, e);
						res = false;
					}
				}));
			}
			else if (tokens[0].ToLower().CompareTo("loadfile") == 0)
			{
				// Replays a recording. The path comes from tokens[1], or from a file dialog when
				// none is given.
				string fileName = "";
				string folder = "";
				if (tokens.Length > 1)
				{
					fileName = tokens[1];
				}
				else
				{

					OpenFileDialog fd = new OpenFileDialog();
					fd.CheckFileExists = true;
					// Invoke blocks until the dialog closes. If the user cancels, fileName stays
					// empty, StreamReader throws, and the catch below prints the error.
					_myDispatcher.Invoke(new System.Action(() =>
					{
						if (fd.ShowDialog() == DialogResult.OK)
						{
							fileName = fd.FileName;
						}
					}));
				}
				// A separate thread feeds each line back through OFC_IncomingMessage, so the
				// recorded commands reach the dispatcher queue in file order.
				Thread t = new Thread(new ThreadStart(() =>
				{
					try
					{
						using (StreamReader sr = new StreamReader(fileName))
						{
							folder = Path.GetDirectoryName(fileName);

							while (!sr.EndOfStream)
							{

								string line = sr.ReadLine();
								Console.Write("READ: " + line + "...");
								// Empty lines and '#' lines, such as the header and the blank
								// separators, are skipped.
								if ((line.Length > 0) && (line[0] != '#'))
								{

									// For example, [PLAYBACKFOLDER]\a.emf replayed from
									// C:\rec\LinkMgrCmdRec.txt becomes C:\rec\a.emf.
									line = line.Replace(PLAYBACK_FOLDER, folder);
									if (OFC_IncomingMessage(line))
									{

										Console.WriteLine("OK");

									}
									else
									{

										Console.WriteLine("ERROR");

									}
								}
							}
						}
					}
					catch (Exception e)
					{
						// If we can help it, we don't want to throw exceptions
						Console.WriteLine("The file could not be read:");
						Console.WriteLine(e.Message);
					}
				}));
				t.Start();
			}
			else if (tokens[0].ToLower().CompareTo("xx") == 0)
			{

				// Run some DEV code here
				OFC_IncomingMessage("loadFile(d:\\tst.txt)");
			}
			else if (tokens[0].ToLower().CompareTo("xx2") == 0)
			{

				// Run some DEV code here
				OFC_IncomingMessage("loadFile(d:\\tst2.txt)");
			}
			else if (tokens[0].ToLower().CompareTo("advance") == 0)
			{

				_myDispatcher.BeginInvoke(new System.Action(() =>
				{
					_dataMonitor.AdvanceAllStatusesForDebugging();
				}));

			}
			else if (tokens[0].ToLower().CompareTo("quit") == 0)
			{

				// Only ends the recording; quitting itself is handled through OFC_QuitApplication
				// and closeOutstandingTasks.
				stopCmdLogging();

			}
			else if (tokens[0].ToLower().CompareTo("throw") == 0)
			{

				// The exception propagates to whoever delivered the message.
				throw new Exception("Haha! Take that!!!! Exception! Exception! Exception!!!!!");

			}
			else
			{

				res = false;

			}

			return res;
		}

		/// <summary>
		/// Read on every check from the global properties. It is false when the entry is absent and
		/// is polled between steps of the Excel jobs.
		/// </summary>
		private bool InProcessOfQuitting
		{
			get
			{
				object o = null;
				return ApplicationProperties.GlobalProperties.TryGetValue("InProcessOfQuitting", out o) && Convert.ToBoolean(o);
			}
		}
		// This is an unguarded public interface ... take heed!
		public bool OFC_IncomingRequestMessage(object requestCorrelator, string message)
		{

			// Request entry point. When quitting it returns false without sending a response. For
			// unknown commands it returns false and answers "false".
			bool res = true;
			char[] sep = { '|' };
			string[] tokens = message.Split(sep);
			if (InProcessOfQuitting)
			{
				return false;
			}
			addCmdLogEntry(message);

			lastRequestReceived = tokens[0];
			// Recorded before any work starts, so closeOutstandingTasks can tell which job is
			// running and answer its correlator.
			lastRequestCorrelator = requestCorrelator;

			// Format: runExcelMacro|excelHwnd|workbookName|macroName. The response is "true" only
			// when the macro ran without an exception.
			if (tokens[0].ToLower().CompareTo("runexcelmacro") == 0)
			{

				backgroundExcelThread = new Thread(new ThreadStart(() =>
				{
					Window ptr = null;
					Excel.Application exApp = null;
					string result = "false";
					try
					{
						Guid IID_IDispatch = new Guid("{00020400-0000-0000-C000-000000000046}");
						int excelHwnd = int.Parse(tokens[1]);
						int hwnd = 0;
						string workbookName = tokens[2];
						string macroName = tokens[3];

						// Gets the Excel Window object for the given handle. A negative result
						// code means the call failed.
						int resCode = AccessibleObjectFromWindow(excelHwnd, 0xFFFFFFF0, IID_IDispatch.ToByteArray(), ref ptr);

						// The fallback searches the window for its first child with class EXCEL7,
						// through EnumChildProc, and retries on that child. If no such child
						// exists, hwnd stays 0.
						if (resCode < 0)
						{
							// EnumChildWindows return ... if hwnd is a Main window then the first call to EnumChildWindow will fiil the window w/ the actual function called.
							// Because of this AccessibleObjectFromWindow always fails so we have to find the first window inside hwnd ...
							resCode = -1;
							EnumChildCallback ecb = new EnumChildCallback(EnumChildProc);
							EnumChildWindows(excelHwnd, ecb, ref hwnd);
							ecb = null;
							resCode = AccessibleObjectFromWindow(hwnd, 0xFFFFFFF0, IID_IDispatch.ToByteArray(), ref ptr);
						}


						if (InProcessOfQuitting)
						{
							exApp.Quit();
							exApp = null;
							KillExcelZombies(true);
							throw new Exception("In Process of Quitting");
						}
						if (resCode >= 0)
						{

							exApp = ptr.Application;
							exApp.Workbooks[workbookName].Activate();
							if (InProcessOfQuitting)
							{
								exApp.Quit();
								exApp = null;
								KillExcelZombies(true);
								throw new Exception("In Process of Quitting");
							}
							// Application.Run takes the macro name plus thirty optional arguments,
							// all omitted here.
							exApp.Run(macroName, Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing,Type.Missing);
							result = "true";
						}

					}
					catch (Exception e)
					{
						if ((exApp != null) && (InProcessOfQuitting))
						{
							exApp.Quit();
							exApp = null;
							KillExcelZombies(true);
						}
					}
					ptr = null;
					exApp = null;
					// The response is always sent, with "false" when any step failed or threw.
					onIncomingResponseMessage(requestCorrelator, result);
					requestCorrelator = null;
				}));
				backgroundExcelThread.Start();
			}
            else if (tokens[0].ToLower().CompareTo("loadexcelworkbook") == 0)
			{
				// Format: loadExcelWorkbook|excelHwnd|fullPath. It uses the same window lookup as
				// runexcelmacro and answers "true" once the workbook has been opened.
				backgroundExcelThread = new Thread(new ThreadStart(() =>
				{

					Window ptr = null;
					Excel.Application exApp = null;
					string result = "false";
					try
					{

						Guid IID_IDispatch = new Guid("{00020400-0000-0000-C000-000000000046}");
						int excelHwnd = int.Parse(tokens[1]);
						int hwnd = 0;
						string FullName = tokens[2];
						int resCode = AccessibleObjectFromWindow(excelHwnd, 0xFFFFFFF0, IID_IDispatch.ToByteArray(), ref ptr);

						if (resCode < 0)
						{
							// EnumChildWindows return ... if hwnd is a Main window then the first call to EnumChildWindow will fiil the window w/ the actual function called.
							// Because of this AccessibleObjectFromWindow always fails so we have to find the first window inside hwnd ...
							resCode = -1;
							EnumChildCallback ecb = new EnumChildCallback(EnumChildProc);
							EnumChildWindows(excelHwnd, ecb, ref hwnd);
							ecb = null;
							resCode = AccessibleObjectFromWindow(hwnd, 0xFFFFFFF0, IID_IDispatch.ToByteArray(), ref ptr);
						}

						if (resCode >= 0)
						{

							exApp = ptr.Application;

							// Interop arguments in order: file name, UpdateLinks 0, ReadOnly and
							// Format omitted, then empty Password and WriteResPassword.
							exApp.Workbooks.Open(FullName, 0, Type.Missing, Type.Missing, "", "");

							result = "true";
						}

					}
					catch (Exception e)
					{
						// MAy occur if the window s/b closed but wasn't....
					}
					ptr = null;
					exApp = null;
					onIncomingResponseMessage(requestCorrelator, result);
					requestCorrelator = null;
				}));
				backgroundExcelThread.Start();
			}
			else if (tokens[0].ToLower().CompareTo("createnewexcelinstance") == 0)
			{
				// Starts a fresh Excel instance, opens its installed add-ins, passes it the host
				// moniker, and answers with the handle of its first EXCEL7 child window, or -1 on
				// failure.
				backgroundExcelThread = new Thread(new ThreadStart(() =>
				{
					// Is there an existing instance out there?
					if (!((tokens.Length > 1) && (tokens[1].CompareTo("nokillzombies") == 0)))
					{

						// Unless the second token is "nokillzombies", instances already found
						// under the host moniker are killed first, sparing only the one in
						// hwndOfCachedInstance.
						KillExcelZombies(false);

					}


					int hwnd = 0;
					Excel.Application exApp = null;
					try
					{
						_dataMonitor.WorkerStatus = "Opening Excel Instance.";
						exApp = new Excel.ApplicationClass();

						// The handle is stored right after creation, so later non-forced zombie
						// cleanup leaves this instance alone.
						hwndOfCachedInstance = exApp.Hwnd;

						if (InProcessOfQuitting)
						{
							exApp.Quit();
							exApp = null;
							KillExcelZombies(true);
							throw new Exception("In Process of Quitting");
						}

						_dataMonitor.WorkerStatus = "Loading Excel add-ins.";
						// Load any other add-ins that may exist
						foreach (Excel.AddIn addin in exApp.AddIns)
						{
							// IndexOf returning 0 means the add-in name starts with "Talrotro";
							// only installed ones are opened as workbooks.
							if ((addin.Installed) && (addin.Name.ToString().IndexOf("Talrotro") == 0))
							{
								if (InProcessOfQuitting)
								{
									exApp.Quit();
									exApp = null;
									KillExcelZombies(true);
									throw new Exception("In Process of Quitting");
								}
								exApp.Workbooks.Open(addin.FullName);

							}
						}

						if (InProcessOfQuitting)
						{
							exApp.Quit();
							exApp = null;
							KillExcelZombies(true);
							throw new Exception("In Process of Quitting");
						}

						// Passes HostMoniker, for example "LinkManager:PPT", to the add-in macro
						// SetROTMoniker; KillExcelZombies looks instances up under that same
						// string.
						exApp.Run("SetROTMoniker", this.HostMoniker);

						if (InProcessOfQuitting)
						{
							exApp.Quit();
							exApp = null;
							KillExcelZombies(true);
							throw new Exception("In Process of Quitting");
						}

						
						EnumChildCallback ecb = new EnumChildCallback(EnumChildProc);
						// hwnd receives the first EXCEL7 child of the new instance and becomes the
						// response; it stays 0 if none is found.
						EnumChildWindows(exApp.Hwnd, ecb, ref hwnd);
						ecb = null;

						if (InProcessOfQuitting)
						{
							exApp.Quit();
							exApp = null;
							KillExcelZombies(true);
							throw new Exception("In Process of Quitting");
						}
					}
					catch (ThreadAbortException ex) 
					{
						hwnd = -1;
						onIncomingResponseMessage(requestCorrelator, hwnd.ToString());
						requestCorrelator = null;
					}
					catch (Exception e)
					{
						// MAy occur if the window s/b closed but wasn't....
						hwnd = -1;
					}
					exApp = null;
					onIncomingResponseMessage(requestCorrelator, hwnd.ToString());
					requestCorrelator = null;
				}));
				backgroundExcelThread.Start();
			}
			else if (tokens[0].ToLower().CompareTo("killexcelzombies") == 0)
			{

				// Answers with an empty string once cleanup is done.
				KillExcelZombies(false);
				onIncomingResponseMessage(requestCorrelator, "");
			}
			else if (tokens[0].ToLower().CompareTo("printsuspectedzombieinstances") == 0)
			{

				// Answers with one "key--> PID:n" line per suspected instance.
				string result = PrintSuspectedZombieInstances();
				onIncomingResponseMessage(requestCorrelator, result);
				requestCorrelator = null;
			}
			else if (tokens[0].ToLower().CompareTo("wait") == 0)
			{
				// Sleeps for the given number of seconds, 30 by default, then answers "true".
				backgroundExcelThread = new Thread(new ThreadStart(() =>
				{

					int seconds = 30;
					if (tokens.Length > 1)
					{
						seconds = int.Parse(tokens[1]);
					}
					Thread.Sleep(seconds * 1000);
					onIncomingResponseMessage(requestCorrelator, "true");
					requestCorrelator = null;
				}));
				backgroundExcelThread.Start();
			}
			else
			{
				res = false;
				onIncomingResponseMessage(requestCorrelator, "false");
			}


			return res;
		}

		/// <summary>
		/// Returns "LinkManager:WORD" when the global HostApplication is "msword", and
		/// "LinkManager:PPT" otherwise, including when the property is missing. The suffix is
		/// cached after the first call.
		/// </summary>
		public string HostMoniker
		{
			get
			{
				if ((_HostMoniker == null) || (_HostMoniker.Length == 0))
				{
					_HostMoniker = "PPT";
					try
					{
						string host = ApplicationProperties.GlobalProperties["HostApplication"].ToString();
						if (host.CompareTo("msword") == 0)
						{
							_HostMoniker = "WORD";
						}
					}
					catch (Exception ex)
					{

					}
				}
				return "LinkManager:" + _HostMoniker;
			}
		}
		private string _HostMoniker = "";

		/// <summary>
		/// Kills the process that owns the window of each Excel application returned for
		/// HostMoniker. Without forceCleanup the cached instance is skipped. Failures on one object
		/// are ignored so the rest are still processed.
		/// </summary>
		public void KillExcelZombies(bool forceCleanup = false)
		{
			Hashtable os = Util.RunningTableUtil.GetObjects(HostMoniker);
			foreach (object o in os.Values)
			{
				try
				{
					Excel.Application app = (Excel.Application)o;
					// The non-short-circuit | reads Hwnd even when forceCleanup is true.
					if ((app.Hwnd != this.hwndOfCachedInstance) | forceCleanup)
					{
						uint pid = 0;
						GetWindowThreadProcessId(new IntPtr(app.Hwnd), out pid);
						Process.GetProcessById((int)pid).Kill();
					}
				}
				catch (Exception ex)
				{
				}

			}
		}
			
		/// <summary>
		/// Uses the same filter as a non-forced KillExcelZombies, but only lists the instances:
		/// registry key plus owning process ID, one per line. It returns an empty string when
		/// nothing matches.
		/// </summary>
		public string PrintSuspectedZombieInstances()
		{
			Hashtable os = Util.RunningTableUtil.GetObjects(HostMoniker);
			string builder = "";
			foreach (DictionaryEntry de in os)
			{
				try
				{
					Excel.Application app = (Excel.Application)de.Value;
					if (app.Hwnd != this.hwndOfCachedInstance)
					{
						uint pid = 0;
						GetWindowThreadProcessId(new IntPtr(app.Hwnd), out pid);
						Console.WriteLine(de.Key.ToString() + "--> PID:" + pid.ToString());
						builder += de.Key.ToString() + "--> PID:" + pid.ToString() + "\n"; 
					}
				}
				catch (Exception ex)
				{
				}
			}
			return builder;
		}
		#region "External Interface"
		[DllImport("Oleacc.dll")]
		public static extern int AccessibleObjectFromWindow(int hwnd, uint dwObjectID, byte[] riid, ref Window ptr);
		public delegate bool EnumChildCallback(int hwnd, ref int lParam);

		[DllImport("User32.dll")]
		public static extern int GetClassName(int hWnd, StringBuilder lpClassName, int nMaxCount);

		[DllImport("User32.dll")]
		public static extern bool EnumChildWindows(int hWndParent, EnumChildCallback lpEnumFunc, ref int lParam);

		/// <summary>
		/// Stops the enumeration at the first child whose class name, read into a 128-character
		/// buffer, is EXCEL7, and returns its handle through lParam.
		/// </summary>
		public bool EnumChildProc(int hwndChild, ref int lParam)
		{

			StringBuilder buf = new StringBuilder(128);
			MessageProcessorViewModel.GetClassName(hwndChild, buf, 128);
			if (buf.ToString() == "EXCEL7")
			{

				lParam = hwndChild;
				return false;
			}

			return true;
		}

		[DllImport("user32.dll", SetLastError = true)]
		static extern uint GetWindowThreadProcessId(IntPtr hWnd,
		out uint lpdwProcessId);

		/// <summary>
		/// Shutdown sequence: wait for or abort the last background job, kill every instance under
		/// the moniker unless a registry setting disables it, answer any pending request with
		/// "false", then stop recording.
		/// </summary>
		public void closeOutstandingTasks()
		{

			if ((backgroundExcelThread != null) && (backgroundExcelThread.IsAlive))
			{
				bool abort = false;
				// Jobs that create an instance or run a macro are joined, so they finish first. A
				// workbook load is aborted instead.
				if (lastRequestReceived.ToLower().CompareTo("createnewexcelinstance") == 0)
				{
					backgroundExcelThread.Join();
				}
				else if (lastRequestReceived.ToLower().CompareTo("loadexcelworkbook") == 0)
				{
					abort = true;
				}

				if (lastRequestReceived.ToLower().CompareTo("runexcelmacro") == 0)
				{
					backgroundExcelThread.Join();
				}
				if (abort)
				{
					try
					{
						uint pid = 0;
						GetWindowThreadProcessId(new IntPtr(this.hwndOfCachedInstance), out pid);
						backgroundExcelThread.Abort();

					}
					catch (Exception e)
					{
					}
				}
			}
			if (!Util.ApiRegistrySettings.IsDisabledForLinkManagerV2KillExcelOnExit.Value)
			{

				this.KillExcelZombies(true);

			}

			// The pending caller receives "false" instead of waiting for a response that will
			// never come.
			if (lastRequestCorrelator != null)
			{

				onIncomingResponseMessage(lastRequestCorrelator, "false");

			}

			stopCmdLogging();

		}
		#endregion
		protected override void OnDispose()
		{
			stopCmdLogging();
			base.OnDispose();
		}
		/// <summary>
		/// The removal is queued on the UI dispatcher, which is where the resource cache is read
		/// and written.
		/// </summary>
		protected void InvalidateCachedImageIfLoaded(string ThumbnailPath)
		{

			_myDispatcher.BeginInvoke(new System.Action(() =>
			{
				RuntimeResourceCache.RemoveResource(ThumbnailPath);
			}));

		}
		protected void BeginLoadingImage(string ThumbnailPath)
		{
			BeginLoadingImageMemory(ThumbnailPath);
		}
		/// <summary>
		/// Writes a PNG next to the source with the same base name; for example C:\t\a.emf gives
		/// C:\t\a.png. The work runs as a low-priority helper task.
		/// </summary>
		protected void BeginLoadingImageDisk(string ThumbnailPath)
		{

			HelperTaskDispatcher.EnqueueLowPriorityTask(new Util.Threading.CommandAdapter.ExecuteDelegate(() =>
			{

				// Let's convert the emf to an actual desktop level PNG
				// Will only actually do the conversion if the PNG doesn't already exist...
				string ThumbnailPath2 = ThumbnailPath.Substring(0, ThumbnailPath.LastIndexOf(".")) + ".png";
				EmfToPngConverter.ConvertImage(ThumbnailPath, ThumbnailPath2, 1000);

			}));
		}
		/// <summary>
		/// On a low-priority helper task, it loads the image file, scales it, and encodes it as an
		/// in-memory PNG, then builds a BitmapImage on the UI thread and caches it under the
		/// original path. Any failure, such as a missing file, is swallowed and leaves nothing
		/// cached.
		/// </summary>
		protected void BeginLoadingImageMemory(string ThumbnailPath)
		{

			HelperTaskDispatcher.EnqueueLowPriorityTask(new Util.Threading.CommandAdapter.ExecuteDelegate(() =>
			{
				try
				{
					// Checking to see if this thing is in the cache
					bool alreadyInCache = false;
					_myDispatcher.BeginInvoke(new System.Action(() =>
					{
						if (RuntimeResourceCache.GetResource(ThumbnailPath) != null)
						{
							alreadyInCache = true;
						}
					}));
					if (alreadyInCache)
					{
						return;
					}

					Drawing.Bitmap thumbnailBitmap = null;

					bool goodImageLoaded = false;
					try
					{

						Drawing.Image image = Drawing.Image.FromFile(ThumbnailPath);
						int maxSize = 1000;
						float ratio = 1;
						float longestSide = (float)Math.Max(image.Width, image.Height);
						// Example: 2000×500 gives ratio 0.5 and a 1000×250 bitmap; 800×600 keeps
						// ratio 1.
						if (maxSize < longestSide)
						{
							ratio = (float)maxSize / longestSide;

						}
						// Scale the image down to at most 1000 px
						thumbnailBitmap = new Drawing.Bitmap(image, (int)(ratio * image.Width), (int)(ratio * image.Height));

						Drawing.Graphics graphics = Drawing.Graphics.FromImage(thumbnailBitmap);
						// The background is filled white before drawing, so transparent areas of
						// the source come out white in the PNG.
						graphics.Clear(Drawing.Color.White);
						graphics.DrawImage(image, 0, 0, ratio * image.Width, ratio * image.Height);
						graphics.Dispose();
						image.Dispose();
						goodImageLoaded = true;
					}
					catch (Exception e)
					{
						throw e;
					}

					MemoryStream ms = new MemoryStream();
					thumbnailBitmap.Save(ms, Drawing.Imaging.ImageFormat.Png);
					thumbnailBitmap.Dispose();


					_myDispatcher.BeginInvoke(new System.Action(() =>
					{
						System.Windows.Media.Imaging.BitmapImage bmi = new System.Windows.Media.Imaging.BitmapImage();
						bmi.BeginInit();


						ms.Seek(0, SeekOrigin.Begin);
						bmi.StreamSource = ms;
						// OnLoad decodes the whole stream during EndInit, which is what allows
						// closing the stream right afterwards.
						bmi.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
						bmi.EndInit();

						ms.Seek(0, SeekOrigin.Begin);
						bmi.DecodePixelHeight = 100; // Thumnail Size for the actual BMI

						ms.Close();

						if (goodImageLoaded)
						{

							// The key is the original file path, the same key
							// InvalidateCachedImageIfLoaded removes.
							RuntimeResourceCache.SetResource(ThumbnailPath, bmi);

						}
					}));

				}
				catch (Exception e)
				{
				}
			}));
		}
	}
}
