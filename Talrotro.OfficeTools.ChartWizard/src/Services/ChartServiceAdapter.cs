using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using NLog;
using Talrotro.Util;

namespace Talrotro.OfficeTools.ChartWizard.Services
{

    public enum RequestType
    {
        ChartListRequest,
        ChartDeleteRequest ,
        ChartThemeListRequest,
        ChartShareRequest,
    }

    public enum ResponseType
    {
        ChartListResponse,
        ChartDeleteResponse,
        ChartThemeListResponse,
        ChartShareResponse,
        ErrorResponse,
    }

    /// <summary>
    /// Sends chart requests over a new BLPAPI session per call to the ggateway service and turns
    /// the reply into a chart list, a deleted chart id or an exception.
    /// </summary>
    internal static class ChartServiceAdapter
    {
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Adapter to allow sending requests to the GGateway Service and fetch the replies.
        /// The adapter knows what type of response to expect and returns an object matching
        /// the response type.
        /// </summary>
        /// <param name="requesttype">The Request Type string.</param>
        /// <returns></returns>
        public static object SendRequest(RequestType requesttype, object input)
        {
            // Each call opens its own session, so concurrent async calls never share event queues
            // or correlation ids.
            Talrotrolp.Blpapi.Session _session = null;
            object _result = null;

            try
            {
                Talrotrolp.Blpapi.Service ggatewayService = GetService(ref _session);
                Talrotrolp.Blpapi.Request chartrequest = ggatewayService.CreateRequest(GetRequestNameString(requesttype));

                switch(requesttype)
                {
                    case RequestType.ChartDeleteRequest:
                        // Only delete carries input; input must be a boxed int here or the cast
                        // throws, which surfaces as an ApplicationException from the catch below.
                        chartrequest.Set("ChartID", (int)input);
                        break;
                    default:
                        break;
                }

                // A fixed correlation id is enough because the session carries only this one
                // request.
                Talrotrolp.Blpapi.CorrelationID cid = new Talrotrolp.Blpapi.CorrelationID(1);

                _session.SendRequest(chartrequest, cid);

                bool exitLoop = false;

                // Blocks on NextEvent until the final response event arrives or a timeout or
                // failure message throws.
                while (!exitLoop)
                {
                    Talrotrolp.Blpapi.Event eventObj = _session.NextEvent();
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
                            // A partial response is parsed and merged, and the loop waits for more.
                            _result = GExcelServiceAdapter.MergeResults(_result, ProcessResponse(eventObj));
                            break;

                        case Talrotrolp.Blpapi.Event.EventType.RESPONSE:
                            // May return null when no message in the event has a recognised name.
                            _result = GExcelServiceAdapter.MergeResults(_result, ProcessResponse(eventObj));
                            exitLoop = true;
                            break;

                        case Talrotrolp.Blpapi.Event.EventType.TIMEOUT:
                            LOGGER.Error("Request Timed Out.");
                            throw new ApplicationException("Timed out waiting for results.");
                    }
                }
                return _result;
            }
            catch (Exception ex)
            {
                LOGGER.TraceException("GGatewayRequest exception thrown.", ex);
                // Rewraps every failure, including the error-response exception, keeping only the
                // message text; the original exception type and stack are lost to callers.
                throw new ApplicationException(ex.Message);
            }
            finally
            {
                if (_session != null)
                {
                    // The session is stopped on every path, success or throw, so no session
                    // outlives the call.
                    _session.Stop(Talrotrolp.Blpapi.Session.StopOption.ASYNC);
                }
            }
        }

        /// <summary>
        /// Delegate type declaration to handle async calls to remote ggateway service
        /// </summary>
        /// <param name="requestString">GGateway Request to be sent</param>
        /// <param name="inputparameter">Input parameter for the request.</param>
        /// <returns>Result from GGateway service</returns>
        private delegate object SendRequestAsync(RequestType requestString, object inputparameter);

        /// <summary>
        /// Outstanding requests that are currently being processed.
        /// This map is used to obtain the result of the request.
        /// </summary>
        private static readonly object _outstandingRequestsLock = new object();
        private static Dictionary<IAsyncResult, SendRequestAsync> _outstandingRequests = null;

        /// <summary>
        /// Wrapper method for sending all types of requests sync/async, using Delegate's BeginInvoke().
        /// </summary>
        /// <param name="asyncCallback">Gets initialized when SendRequest is called through an async method end point</param>
        /// <param name="asyncState">Gets initialized when SendRequest is called through an async method end point.</param>
        /// <param name="inputparam">Input param required for Request.</param>
        /// <param name="requeststring">Request string that is being passed currently taken as a input</param>
        /// <returns>Return IAsync Object</returns>
        public static IAsyncResult BeginSendRequestAsync(AsyncCallback asyncCallback, object asyncState, object inputparam, RequestType requeststring)
        {
            // Binds SendRequest into a delegate instance so BeginInvoke runs it on a thread-pool
            // thread and EndInvoke can later return its result or rethrow its exception.
            SendRequestAsync asyncDelegate = (RequestType r, object p) => SendRequest(r, p);

            // The map is created lazily and shared by all callers, so creation and insertion
            // happen under the same lock.
            lock (_outstandingRequestsLock)
            {
                if (_outstandingRequests == null)
                {
                    _outstandingRequests = new Dictionary<IAsyncResult, SendRequestAsync>();
                }

                IAsyncResult result;

                result = asyncDelegate.BeginInvoke(requeststring, inputparam, asyncCallback, asyncState);

                // The delegate is kept against its IAsyncResult because EndInvoke must be called
                // on the same delegate instance that began the call.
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
                if (_outstandingRequests == null || !_outstandingRequests.ContainsKey(iar))
                {
                    // Ending an unknown or already-ended IAsyncResult throws here, so each result
                    // can be ended exactly once.
                    throw new ApplicationException("Invalid call to EndGetStaticData.");
                }

                asyncDelegate = _outstandingRequests[iar];

                _outstandingRequests.Remove(iar);
            }

            // EndInvoke runs outside the lock because it blocks until the request finishes.
            return asyncDelegate.EndInvoke(iar);
        }
        /// <summary>
        /// Generate Response from EventObject
        /// </summary>
        /// <param name="eventObj">Event object</param>
        private static object ProcessResponse(Talrotrolp.Blpapi.Event eventObj)
        {
            // Returns on the first message whose element name matches; an error response therefore
            // throws through ProcessErrorResponse.
            foreach (var msg in eventObj)
            {
                if (msg.AsElement.Name.ToString() == "GGatewayListResponse")
                {
                    return ProcessChartListResponse(msg);
                }
                else if (msg.AsElement.Name.ToString() == "ErrorResponse")
                {
                    return ProcessErrorResponse(msg);
                }
                else if (msg.AsElement.Name.ToString() == "GGatewayDeleteResponse")
                {
                    return ProcessDeleteChartResponse(msg);
                }
            }
            return null;
        }

        /// <summary>
        /// Response message from delete chart request
        /// </summary>
        /// <param name="msg">Gateway delete response message</param>
        /// <returns>Chart identifier which got deleted successfully</returns>
        private static object ProcessDeleteChartResponse(Talrotrolp.Blpapi.Message msg)
        {
            string _chartId = msg.GetElement("ChartID").GetValue().ToString();
            LOGGER.Trace("User deleted 'G' record: " + msg.GetElement("ChartID").GetValue().ToString());
            return _chartId;
        }

        /// <summary>
        /// Processes Error Response Message
        /// </summary>
        /// <param name="msg">Msg to be processed</param>
        private static object ProcessErrorResponse(Talrotrolp.Blpapi.Message msg)
        {
            throw new ApplicationException("<" + msg.GetElement("ErrorCode").GetValue().ToString()
                + "><" + msg.GetElement("ErrorMessage").GetValue().ToString() + ">");
        }


        /// <summary>
        /// Builds folder name to chart list, plus an "All Charts" entry holding every accepted
        /// chart across all folders.
        /// </summary>
        private static object ProcessChartListResponse(Talrotrolp.Blpapi.Message msg)
        {
            Talrotrolp.Blpapi.Element _folderArray, _chartArray, _chart;
            string _folderName;
            string _all = "All Charts";
            Dictionary<string, List<ChartElement>> _data = new Dictionary<string, List<ChartElement>>();
            List<ChartElement> _chartElements = new List<ChartElement>();

            _folderArray = msg.GetElement("Folder");

            for (int i = 0; i < _folderArray.NumValues; ++i)
            {
                List<ChartElement> _chartValues = new List<ChartElement>();
                Talrotrolp.Blpapi.Element _folder = (Talrotrolp.Blpapi.Element)_folderArray.GetValue(i);
                _folderName = (string)_folder.GetElement("Name").GetValue();
                _chartArray = _folder.GetElement("Chart");
                for (int j = 0; j < _chartArray.NumValues; ++j)
                {
                    _chart = (Talrotrolp.Blpapi.Element)_chartArray.GetValue(j);

                    // Only these chart types are kept; "HS" is kept only while the HS-chart
                    // registry switch is on, since && binds tighter than ||.
                    if (_chart.GetElement("Type").GetValue().ToString() == "MULTIH" || 
                        _chart.GetElement("Type").GetValue().ToString() == "MULTII" ||
                        _chart.GetElement("Type").GetValue().ToString() == "HS" && ApiRegistrySettings.IsEnabledHSCharts.Value ||
                        _chart.GetElement("Type").GetValue().ToString() == "ECWB" ||
                        _chart.GetElement("Type").GetValue().ToString() == "GC" ||
                        _chart.GetElement("Type").GetValue().ToString() == "SG")
                    {
                        // Two separate ChartElement objects are built so the folder list and the
                        // all-charts list never share instances.
                        _chartValues.Add(new ChartElement((int)_chart.GetElement("ID").GetValue(), _chart.GetElement("Name").GetValue().ToString(),
                            _chart.GetElement("Type").GetValue().ToString(), (int)_chart.GetElement("dateAccessed").GetValue(), "", 0));

                        _chartElements.Add(new ChartElement((int)_chart.GetElement("ID").GetValue(), _chart.GetElement("Name").GetValue().ToString(),
                            _chart.GetElement("Type").GetValue().ToString(), (int)_chart.GetElement("dateAccessed").GetValue(), "", 0));
                    }
                }

                // A folder literally named "All Charts" is skipped here so it cannot clash with
                // the combined entry added after the loop.
                if (_folderName != _all)
                {
                    if (!_data.ContainsKey(_folderName))
                    {
                        _data.Add(_folderName, _chartValues);
                    }
                    else
                    {
                        // Folders repeated in the response are merged into one list rather than
                        // causing a duplicate-key exception.
                        _data[_folderName].AddRange(_chartValues);
                    }
                }
            }

            if (!_data.ContainsKey(_all))
            {
                _data.Add(_all, _chartElements);
            }
            return _data;
        }

        /// <summary>
        /// Creates and starts the session only when the caller passes null, then opens the ggateway
        /// service on it.
        /// </summary>
        private static Talrotrolp.Blpapi.Service GetService(ref Talrotrolp.Blpapi.Session _session)
        {
            if (_session == null)
            {
                _session = new Talrotrolp.Blpapi.Session(new Talrotrolp.Blpapi.SessionOptions());

                if (!_session.Start())
                {
                    LOGGER.Error("Unable to start Talrotro ggateway service");

                    throw new ApplicationException("Unable to start Talrotro API service.");
                }

                if (!_session.OpenService("//blp/ggateway"))
                {
                    LOGGER.Error("Unable to open service: //blp/ggateway");
                    throw new ApplicationException("Unable to open Talrotro '//blp/ggateway' Service.");
                }
            }

            Talrotrolp.Blpapi.Service ggatewayService = _session.GetService("//blp/ggateway");
            if (ggatewayService == null)
            {
                LOGGER.Error("Unable to get service: //blp/ggateway");
                throw new ApplicationException("Unable to get service: //blp/ggateway");
            }
            return ggatewayService;
        }
        private static string GetRequestNameString(RequestType request)
        {
            string requestString = string.Empty;

            switch (request)
            {
                case RequestType.ChartListRequest:
                    requestString = "GGatewayListRequest";
                    break;

                case RequestType.ChartDeleteRequest:
                    requestString = "GGatewayDeleteRequest";
                    break;

                case RequestType.ChartShareRequest:
                    requestString = "ShareChartsRequest";
                    break;

                case RequestType.ChartThemeListRequest:
                    requestString = "ListThemesRequest";
                    break;
            }
            return requestString;
        }

        /// <summary>
        /// Response names are kept here for reference; the parser compares message names against
        /// its own literals.
        /// </summary>
        private static string GetResponseNameString(ResponseType response)
        {
            string responseString = string.Empty;

            switch (response)
            {
                case ResponseType.ChartListResponse:
                    responseString = "GGatewayListResponse";
                    break;

                case ResponseType.ChartDeleteResponse:
                    responseString = "GGatewayDeleteResponse";
                    break;

                case ResponseType.ChartShareResponse:
                    responseString = "ShareChartsRequest";
                    break;

                case ResponseType.ChartThemeListResponse:
                    responseString = "ListThemesRequest";
                    break;

                case ResponseType.ErrorResponse:
                    responseString = "=ErrorResponse";
                    break;
            }

            return responseString;
        }
    }
}
