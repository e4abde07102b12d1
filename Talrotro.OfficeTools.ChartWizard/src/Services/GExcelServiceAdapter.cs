/*
 * Sends one request at a time to the //blp/gexcelsv service over a new Talrotrolp.Blpapi session
 * and turns the reply into chart, theme, workspace or delete results. SendRequest builds the
 * request from the enum and the input object, pumps session events until the final RESPONSE, and
 * folds each response event through ProcessResponse and MergeResults. BeginSendRequestAsync and
 * EndSendRequestAsync run SendRequest through a delegate. They keep that delegate in a locked map
 * keyed by its IAsyncResult until End collects it. Every failure leaves SendRequest as an
 * ApplicationException carrying the original message, and any session that was created is stopped
 * in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using NLog;
using Talrotro.Util;

namespace Talrotro.OfficeTools.ChartWizard.Services
{

    /// <summary>
    /// Each value maps to a service operation name in GetRequestNameString and decides how
    /// SendRequest reads its input object.
    /// </summary>
    public enum GExcelRequestType
    {
        ChartListRequest,
        ChartDeleteRequest ,
        ChartThemeListRequest,
        ChartShareRequest,
        ChartWorkspacesListRequest,
    }

    public enum GexcelResponseType
    {
        ChartListResponse,
        ChartDeleteResponse,
        ChartThemeListResponse,
        ChartShareResponse,
        ChartWorkspacesListResponse,
        ErrorResponse,
    }

    internal partial class GExcelServiceAdapter
    {
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Adapter to allow sending requests to the GExcel Service and fetch the replies.
        /// The adapter knows what type of response to expect and returns an object matching
        /// the response type.
        /// </summary>
        /// <param name="requesttype">The Request Type string.</param>
        /// <returns></returns>
        public static object SendRequest(GExcelRequestType requesttype, object input)
        {
            // OpenService creates the session through the ref argument, so this variable already
            // holds it if Start or OpenService then throws, and the finally block can still stop
            // it.
            Talrotrolp.Blpapi.Session _session = null;
            // Stays null until a response event is parsed; MergeResults treats null as nothing
            // gathered yet, so the first parsed part becomes the result.
            object _result = null;

            try
            {
                Talrotrolp.Blpapi.Service gexcelservice = OpenService(ref _session);
                // GetRequestNameString maps the enum to the service operation name, for example
                // ChartListRequest to ListChartsRequest.
                Talrotrolp.Blpapi.Request chartrequest = gexcelservice.CreateRequest(GetRequestNameString(requesttype));

                // The meaning of input depends on the request type: a boxed int for delete, an
                // optional Tuple of workspace id and uuid for the chart list, and a Tuple of chart
                // ids and recipients for share; the theme and workspace list requests ignore it.
                switch (requesttype)
                {
                    case GExcelRequestType.ChartDeleteRequest:
                        // A null input sends the delete request without a chartId element; a
                        // non-int input throws InvalidCastException, which surfaces as
                        // ApplicationException from the catch below.
                        if (input != null)
                        {
                            chartrequest.GetElement("chartId").SetValue((int)input);
                        }
                        break;
                    case GExcelRequestType.ChartListRequest:
                        // GC and ECWB are always requested, while SG and HS are added only when
                        // their registry switches are on, so with both switches on the included
                        // types are GC, ECWB, SG, HS.
                        chartrequest.GetElement("includedTypes").AppendValue("GC");
                        chartrequest.GetElement("includedTypes").AppendValue("ECWB");
                        if (ApiRegistrySettings.IsEnabledSGCharts.Value)
                        {
                            chartrequest.GetElement("includedTypes").AppendValue("SG");
                        }
                        if (ApiRegistrySettings.IsEnabledHSCharts.Value)
                        {
                            chartrequest.GetElement("includedTypes").AppendValue("HS");                            
                        }

                        // Workspace scoping applies only when the feature is enabled and an input
                        // was passed; Item1 goes to workspaceId and Item2 to workspaceUuid.
                        if (ApiRegistrySettings.IsChartWorkspacesEnabled && input != null)
                        {
                            Tuple<string, string> workspaceData = input as Tuple<string, string>;
                            chartrequest.GetElement("workspaceId").SetValue(workspaceData.Item1);
                            chartrequest.GetElement("workspaceUuid").SetValue(workspaceData.Item2);
                        }
                        break;
                    case GExcelRequestType.ChartThemeListRequest:
                        break;
                    case GExcelRequestType.ChartShareRequest:
                        // input is a Tuple of the chart ids and the recipients.
                        Tuple<List<int>, string[]> share = (Tuple<List<int>, string[]>)input;
                        // Each chart id and each recipient is appended as a separate array value;
                        // a null input or a null tuple member throws before the request is sent.
                        share.Item1.ForEach(id => chartrequest.GetElement("chartIds").AppendValue(id));
                        Array.ForEach(share.Item2, r => chartrequest.GetElement("recipients").AppendValue(r));
                        break;
                    case GExcelRequestType.ChartWorkspacesListRequest:

                        break;
                    default:
                        break;
                }

                // The request type itself is the correlation id; the loop below does not match
                // events by id, since this session carries only this one request.
                Talrotrolp.Blpapi.CorrelationID cid = new Talrotrolp.Blpapi.CorrelationID(requesttype);

                _session.SendRequest(chartrequest, cid);

                bool exitLoop = false;

                // Blocks until the final response event, a timeout or a request failure.
                while (!exitLoop)
                {
                    // NextEvent blocks the calling thread until the session delivers an event, so
                    // a synchronous call holds its thread for the whole round trip; the async
                    // wrappers below run this on a pool thread instead.
                    Talrotrolp.Blpapi.Event eventObj = _session.NextEvent();
                    // Event types not listed here fall through the switch, and the loop waits for
                    // the next event.
                    switch (eventObj.Type)
                    {
                        // Events sent by the API to notify of changes in the state.
                        // The application should monitor this events if it wants to
                        // maintain a real-timeconnection and manage failover.
                        case Talrotrolp.Blpapi.Event.EventType.SESSION_STATUS:
                            foreach (var msg in eventObj)
                            {
                                LOGGER.Trace(msg.ToString());
                            }
                            break;

                        // Events sent by the API as a result of an administrative
                        // messages
                        case Talrotrolp.Blpapi.Event.EventType.ADMIN:
                            foreach (var msg in eventObj)
                            {
                                LOGGER.Trace(msg.ToString());
                            }
                            break;

                        // Check Service Status Messages - Failure implies Service
                        // may be down, or still be processing Schema messages
                        case Talrotrolp.Blpapi.Event.EventType.SERVICE_STATUS:
                            foreach (var msg in eventObj)
                            {
                                // Only RequestFailure messages abort the call; other service
                                // status messages are skipped without logging.
                                if (msg.MessageType.ToString() == "RequestFailure")
                                {
                                    LOGGER.Error(msg.ToString());
                                    throw new ApplicationException("Request Failure.");
                                }
                            }
                            break;

                        // The response to a request is delivered as one or more response
                        // events
                        case Talrotrolp.Blpapi.Event.EventType.PARTIAL_RESPONSE:
                            // Partial responses are merged and the loop continues to the final one.
                            _result = MergeResults(_result, ProcessResponse(eventObj));
                            break;
                        // The final RESPONSE event is merged like a partial one and then ends the
                        // loop; the merged value is returned as is, and it is null only if no
                        // event carried a recognised message.
                        case Talrotrolp.Blpapi.Event.EventType.RESPONSE:
                            _result = MergeResults(_result, ProcessResponse(eventObj));
                            exitLoop = true;
                            break;

                        // A TIMEOUT event throws; the catch below rewraps it, and the finally
                        // block still stops the session.
                        case Talrotrolp.Blpapi.Event.EventType.TIMEOUT:
                            LOGGER.Error("Request Timed Out.");
                            throw new ApplicationException("Timed out waiting for results.");
                    }
                }
                return _result;
            }
            catch (Exception ex)
            {
                // Every exception, including the ones thrown above and the <code><message> error
                // from ProcessErrorResponse, is rethrown as a new ApplicationException holding
                // only the message, so callers lose the original exception type and stack trace.
                LOGGER.TraceException("GExcelRequest exception thrown.", ex);
                throw new ApplicationException(ex.Message);
            }
            finally
            {
                if (_session != null)
                {
                    // The ASYNC option asks the session to stop without waiting for the shutdown
                    // to complete.
                    _session.Stop(Talrotrolp.Blpapi.Session.StopOption.ASYNC);
                }
            }
        }

        /// <summary>
        /// Delegate type declaration to handle async calls to remote gexcel service
        /// </summary>
        /// <param name="requestString">GExcel Request to be sent</param>
        /// <param name="inputparameter">Input parameter for the request.</param>
        /// <returns>Result from Gexcel service</returns>
        private delegate object SendRequestAsync(GExcelRequestType requestString, object inputparameter);

        /// <summary>
        /// Outstanding requests that are currently being processed.
        /// This map is used to obtain the result of the request.
        /// </summary>
        private static readonly object _outstandingRequestsLock = new object();
        /// <summary>
        /// Created on the first Begin call. Each entry lives from BeginSendRequestAsync until
        /// EndSendRequestAsync removes it, and every access happens under _outstandingRequestsLock
        /// because callers and callbacks may run on different threads.
        /// </summary>
        private static Dictionary<IAsyncResult, SendRequestAsync> _outstandingRequests = null;

        /// <summary>
        /// Wrapper method for sending all types of requests sync/async, using Delegate's BeginInvoke().
        /// </summary>
        /// <param name="asyncCallback">Gets initialized when SendRequest is called through an async method end point</param>
        /// <param name="asyncState">Gets initialized when SendRequest is called through an async method end point.</param>
        /// <param name="inputparam">Input param required for Request.</param>
        /// <param name="requeststring">Request string that is being passed currently taken as a input</param>
        /// <returns>Return IAsync Object</returns>
        public static IAsyncResult BeginSendRequestAsync(AsyncCallback asyncCallback, object asyncState, object inputparam, GExcelRequestType requeststring)
        {
            // A new delegate per call, so each IAsyncResult pairs with the exact delegate instance
            // whose EndInvoke must collect it.
            SendRequestAsync asyncDelegate = (GExcelRequestType r, object p)=> SendRequest(r,p);

            lock (_outstandingRequestsLock)
            {
                if (_outstandingRequests == null)
                {
                    _outstandingRequests = new Dictionary<IAsyncResult, SendRequestAsync>();
                }

                IAsyncResult result;

                // BeginInvoke queues SendRequest on a thread-pool thread. It runs inside the lock
                // so that a request finishing quickly, whose callback calls EndSendRequestAsync,
                // waits on the lock until the entry below is stored instead of finding no entry.
                result = asyncDelegate.BeginInvoke(requeststring, inputparam, asyncCallback, asyncState);
                
                _outstandingRequests[result] = asyncDelegate;

                return result;
            }
        }

        /// <summary>
        /// Synchronous end method call that Ends async method call for the request
        /// </summary>
        /// <param name="iar">IAsync Obj</param>
        /// <returns>Returns the result for the End Invoke</returns>
        public static object EndSendRequestAsync(IAsyncResult iar)
        {
            SendRequestAsync asyncDelegate = null;

            lock (_outstandingRequestsLock)
            {
                // An IAsyncResult never returned by BeginSendRequestAsync, or one already ended,
                // is rejected because its entry is missing.
                if (_outstandingRequests == null || !_outstandingRequests.ContainsKey(iar))
                {
                    throw new ApplicationException("Invalid call to EndGetStaticData.");
                }

                asyncDelegate = _outstandingRequests[iar];

                // Removing the entry before EndInvoke makes a second End call with the same handle
                // fail the check above.
                _outstandingRequests.Remove(iar);
            }

            // EndInvoke runs outside the lock because it blocks until SendRequest finishes; it
            // returns the parsed result or rethrows the ApplicationException raised on the worker
            // thread.
            return asyncDelegate.EndInvoke(iar);
        }
        /// <summary>
        /// Combines the result of a further response event with the results gathered so far.
        /// </summary>
        internal static object MergeResults(object merged, object part)
        {
            // A null on either side yields the other, so the first parsed part starts the result
            // and an event with no recognised message leaves it unchanged. ChartServiceAdapter's
            // event loop merges through this method too.
            if (merged == null) return part;
            if (part == null) return merged;

            // Chart lists merge per folder name, in place on the earlier dictionary. For example,
            // {All Charts:[a]} merged with {All Charts:[b], X:[b]} gives {All Charts:[a,b],
            // X:[b]}; lists for new keys are stored by reference from the later part.
            var charts = merged as Dictionary<string, List<ChartElement>>;
            var moreCharts = part as Dictionary<string, List<ChartElement>>;
            if (charts != null && moreCharts != null)
            {
                foreach (var kv in moreCharts)
                {
                    if (charts.ContainsKey(kv.Key)) charts[kv.Key].AddRange(kv.Value);
                    else charts[kv.Key] = kv.Value;
                }
                return charts;
            }

            var themes = merged as List<ThemeInfo>;
            var moreThemes = part as List<ThemeInfo>;
            // Example: [t1, d] merged with [t2, d] gives [t1, t2, d]. ProcessListThemeResponse
            // always appends the default entry, so the earlier list is never empty when its last
            // item is removed.
            if (themes != null && moreThemes != null)
            {
                // Each part ends with the default theme; keep only the last one.
                themes.RemoveAt(themes.Count - 1);
                themes.AddRange(moreThemes);
                return themes;
            }

            // Workspace results are keyed by uuid_id; a key already present keeps its first value,
            // and the later duplicate is dropped.
            var workspaces = merged as Dictionary<string, WorkspaceInfo>;
            var moreWorkspaces = part as Dictionary<string, WorkspaceInfo>;
            if (workspaces != null && moreWorkspaces != null)
            {
                foreach (var kv in moreWorkspaces)
                {
                    if (!workspaces.ContainsKey(kv.Key)) workspaces.Add(kv.Key, kv.Value);
                }
                return workspaces;
            }
            // Other result kinds, such as the int from a delete, are not combined: the later part
            // replaces the earlier one.
            return part;
        }

        /// <summary>
        /// Generate Response from EventObject
        /// </summary>
        /// <param name="eventObj">Event object</param>
        private static object ProcessResponse(Talrotrolp.Blpapi.Event eventObj)
        {
            // Only the first message whose element name is recognised is parsed, and later
            // messages in the same event are ignored. An event with no recognised message yields
            // null, and an ErrorResponse message throws instead of returning.
            foreach (var msg in eventObj)
            {
                if (msg.AsElement.Name.ToString() == "ListChartsResponse")
                {
                    return ProcessChartListResponse(msg);
                }
                else if (msg.AsElement.Name.ToString() == "ListThemesResponse")
                {
                    return ProcessListThemeResponse(msg);
                }
                else if (msg.AsElement.Name.ToString() == "ShareChartsResponse")
                {
                    return ProcessSharedChartResponse(msg);
                }
                else if (msg.AsElement.Name.ToString() == "ErrorResponse")
                {
                    return ProcessErrorResponse(msg);
                }
                else if (msg.AsElement.Name.ToString() == "DeleteChartResponse")
                {
                    return ProcessDeleteChartResponse(msg);
                }
                else if (msg.AsElement.Name.ToString() == "ListWorkspacesResponse")
                {
                    return ProcessChartWorkspacesListResponse(msg);
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one ThemeInfo per entry in themes with the last constructor flag false, then
        /// appends defaultTheme with the flag true. The default is therefore always the final item,
        /// which MergeResults relies on; uuid and id must hold ints or the casts throw.
        /// </summary>
        private static object ProcessListThemeResponse(Talrotrolp.Blpapi.Message msg)
        {
            List<ThemeInfo> _themeList = new List<ThemeInfo>();

            Talrotrolp.Blpapi.Element _defaultTheme = msg.GetElement("defaultTheme");
            Talrotrolp.Blpapi.Element _themeArray = msg.GetElement("themes");

            for(int i=0; i < _themeArray.NumValues; ++i)
            {
                Talrotrolp.Blpapi.Element _theme = (Talrotrolp.Blpapi.Element)_themeArray.GetValue(i);

                _themeList.Add(new ThemeInfo(
                        (int)_theme.GetElement("uuid").GetValue(),
                        (int)_theme.GetElement("id").GetValue(),
                        _theme.GetElement("name").GetValue().ToString(),
                        _theme.GetElement("source").GetValue().ToString(),
                        false));
            }
            // Setting the default theme
            _themeList.Add(new ThemeInfo(
                    (int)_defaultTheme.GetElement("uuid").GetValue(),
                    (int)_defaultTheme.GetElement("id").GetValue(),
                    _defaultTheme.GetElement("name").GetValue().ToString(),
                    _defaultTheme.GetElement("source").GetValue().ToString(),
                    true));
            
            return _themeList;
        }

        /// <summary>
        /// Response message from delete chart request
        /// </summary>
        /// <param name="msg">Gateway delete response message</param>
        /// <returns>Chart identifier which got deleted successfully</returns>
        private static object ProcessDeleteChartResponse(Talrotrolp.Blpapi.Message msg)
        {
            return -1;
        }

        /// <summary>
        /// Processes Error Response Message
        /// </summary>
        /// <param name="msg">Msg to be processed</param>
        private static object ProcessErrorResponse(Talrotrolp.Blpapi.Message msg)
        {
            // The message has the form <code><text>; for example, ErrorCode 12 with ErrorMessage
            // Not found gives <12><Not found>. SendRequest's catch rewraps it with the same
            // message.
            throw new ApplicationException("<" + msg.GetElement("ErrorCode").GetValue().ToString() 
                + "><" + msg.GetElement("ErrorMessage").GetValue().ToString() + ">");
        }


        /// <summary>
        /// Groups charts by tag name and adds an All Charts entry holding every chart. The first
        /// pass registers each tag by id and creates an empty list under its name, so tags without
        /// charts still appear. The second pass builds one ChartElement per chart and shares that
        /// instance among every tag list it names and the full list.
        /// </summary>
        private static object ProcessChartListResponse(Talrotrolp.Blpapi.Message msg)
        {
            Dictionary<int, TagInfo> _tags = new Dictionary<int, TagInfo>();
            Talrotrolp.Blpapi.Element _tagArray, _chartArray, _chart, _tagSet, _tag;           

            string _all = "All Charts";
            int _id = -1;
            string _tagName = string.Empty;
            Dictionary<string, List<ChartElement>> _data = new Dictionary<string, List<ChartElement>>();
            List<ChartElement> _chartElements = new List<ChartElement>();

            _tagArray = msg.GetElement("tags");

            for (int i = 0; i < _tagArray.NumValues; ++i)
            {
                _tag = (Talrotrolp.Blpapi.Element)_tagArray.GetValue(i);
                _tagName = _tag.GetElement("name").GetValue().ToString();
                // Tag ids must be unique within a response, since Add throws on a repeated id; a
                // repeated name instead resets that name's list to empty.
                _tags.Add((int)_tag.GetElement("id").GetValue(), new TagInfo(
                    (int)_tag.GetElement("id").GetValue(),
                    _tagName,
                    (bool)_tag.GetElement("visible").GetValue()));
                _data[_tagName] = new List<ChartElement>();
            }
            _chartArray = msg.GetElement("charts");
            _tagName = string.Empty;
            for (int i = 0; i < _chartArray.NumValues; ++i)
            {
                _chart = (Talrotrolp.Blpapi.Element)_chartArray.GetValue(i);
                _tagSet = _chart.GetElement("tagIds");

                ChartElement ce = new ChartElement(
                    (int)_chart.GetElement("id").GetValue(),
                    _chart.GetElement("title").GetValue().ToString(),
                    _chart.GetElement("type").GetValue().ToString(),
                    (int)_chart.GetElement("dateAccessed").GetValue(),
                    _chart.GetElement("shortcut").GetValue().ToString(),
                    (int)_chart.GetElement("chartUuid").GetValue());
                
                for (int j = 0; j < _tagSet.NumValues; ++j)
                {
                    // Every id in a chart's tagIds must appear in tags, or the lookup throws and
                    // the whole request fails. For example, tags {1: Work, 2: Draft} and a chart
                    // tagged [1, 2] put that chart in Work, Draft and All Charts.
                    _id = (int)_tagSet.GetValue(j);
                    _tagName = _tags[_id].Name;

                    if (_data.ContainsKey(_tagName))
                    {
                    
                        _data[_tagName].Add(ce);
                    }
                }                                
                _chartElements.Add(ce);
            }
            // If a tag is itself named All Charts, its tag list is kept and the full chart list is
            // not added.
            if(!_data.ContainsKey(_all))
            {
                _data.Add(_all, _chartElements);
            }
            return _data;
        }

        /// <summary>
        /// Returns workspaces keyed by uuid and id joined with an underscore; for example, uuid ab
        /// and id 7 give ab_7. All five fields are read as strings through ToString.
        /// </summary>
        private static object ProcessChartWorkspacesListResponse(Talrotrolp.Blpapi.Message msg)
        {
            Dictionary<string, WorkspaceInfo> _workspaces = new Dictionary<string, WorkspaceInfo>();
            Talrotrolp.Blpapi.Element _workspaceArray, _workspace;
            string _workspaceUuid = string.Empty;
            string _workspaceId = string.Empty;
            string _workspaceShortcut = string.Empty;
            string _workspaceMemberShipType = string.Empty;
            string _workspaceName = string.Empty;

            _workspaceArray = msg.GetElement("workspaces");

            for (int i = 0; i < _workspaceArray.NumValues; ++i)
            {
                _workspace = (Talrotrolp.Blpapi.Element)_workspaceArray.GetValue(i);
                _workspaceUuid = _workspace.GetElement("workspaceUuid").GetValue().ToString();
                _workspaceId = _workspace.GetElement("workspaceId").GetValue().ToString();
                _workspaceShortcut = _workspace.GetElement("shortcut").GetValue().ToString();
                _workspaceMemberShipType = _workspace.GetElement("membershipType").GetValue().ToString();
                _workspaceName = _workspace.GetElement("name").GetValue().ToString();

                string uniqueId = _workspaceUuid + "_" + _workspaceId;
                // A repeated key makes Add throw; the catch logs a warning and keeps the first
                // entry, so one duplicate does not fail the whole list. The catch also swallows
                // anything the WorkspaceInfo constructor throws.
                try
                {
                    _workspaces.Add(uniqueId,  new WorkspaceInfo(_workspaceUuid, _workspaceId, _workspaceShortcut, _workspaceMemberShipType, _workspaceName));
                }
                catch
                {
                    LOGGER.Warn("Failed to add workgroup unique Id: " + uniqueId + " likely because duplicate workgroup Id already present in the list.");
                }
            }
            return _workspaces;
        }

        /// <summary>
        /// When the ref argument is null, starts a new session and opens the service on it. The
        /// session reaches the caller's variable before Start, so the caller can stop it even if
        /// Start or OpenService fails. A session passed in is not started again; only GetService is
        /// called on it.
        /// </summary>
        private static Talrotrolp.Blpapi.Service OpenService(ref Talrotrolp.Blpapi.Session _session)
        {
            if (_session == null)
            {
                _session = new Talrotrolp.Blpapi.Session(new Talrotrolp.Blpapi.SessionOptions());

                if (!_session.Start())
                {
                    LOGGER.Error("Unable to start Talrotro GExcel service");

                    throw new ApplicationException("Unable to start Talrotro API service.");
                }

                if (!_session.OpenService("//blp/gexcelsv"))
                {
                    LOGGER.Error("Unable to open service: //blp/gexcelsv");
                    throw new ApplicationException("Unable to open Talrotro '//blp/gexcelsv' Service.");
                }
            }

            Talrotrolp.Blpapi.Service gexcelservice = _session.GetService("//blp/gexcelsv");
            if (gexcelservice == null)
            {
                LOGGER.Error("Unable to get service: //blp/gexcelsv");
                throw new ApplicationException("Unable to get service: //blp/GExcel");
            }
            return gexcelservice;
        }
        /// <summary>
        /// Method that converts Enum to Service request string
        /// </summary>
        /// <param name="request">Request Enum</param>
        /// <returns></returns>
        private static string GetRequestNameString(GExcelRequestType request)
        {
            // An enum value without a case leaves the name empty, and that empty name is then
            // passed to CreateRequest.
            string requestString = string.Empty;

            switch (request)
            {
                case GExcelRequestType.ChartListRequest:
                    requestString = "ListChartsRequest";
                    break;

                case GExcelRequestType.ChartDeleteRequest:
                    requestString = "DeleteChartRequest";
                    break;

                case GExcelRequestType.ChartShareRequest:
                    requestString = "ShareChartsRequest";
                    break;

                case GExcelRequestType.ChartThemeListRequest:
                    requestString = "ListThemesRequest";
                    break;

                case GExcelRequestType.ChartWorkspacesListRequest:
                    requestString = "ListWorkspacesRequest";
                    break;
            }
            return requestString;
        }

        private static string GetResponseNameString(GexcelResponseType response)
        {
            string responseString = string.Empty;

            switch (response)
            {
                case GexcelResponseType.ChartListResponse:
                    responseString = "ListChartsResponse";
                    break;

                case GexcelResponseType.ChartDeleteResponse:
                    responseString = "DeleteChartResponse";
                    break;

                case GexcelResponseType.ChartShareResponse:
                    responseString = "ShareChartsResponse";
                    break;

                case GexcelResponseType.ChartThemeListResponse:
                    responseString = "ListThemesResponse";
                    break;

                case GexcelResponseType.ChartWorkspacesListResponse:
                    responseString = "ListWorkspacesResponse";
                    break;

                case GexcelResponseType.ErrorResponse:
                    responseString = "=ErrorResponse";
                    break;
            }

            return responseString;
        }
    }
}
