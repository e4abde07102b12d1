namespace Talrotro.Util.ServiceAdapters
{
    using System.Collections.Generic;

    /// <summary>
    /// The host's lifecycle calls to a tool. The adapter makes them on the tool's synchronization
    /// context. A call with a correlator is a request: the adapter answers it when the call returns.
    /// </summary>
    public interface IUserInterfaceHostEventSink
    {
        void OnInitialize(IDictionary<string, string> args);

        void OnActivateRequested(object requestCorrelator, IDictionary<string, string> args);

        void OnDeactivateRequested(IDictionary<string, string> args);

        void OnFinalize(IDictionary<string, string> args);

        /// <summary>Returning false keeps the host application from closing.</summary>
        bool OnApplicationCloseRequested(object requestCorrelator, IDictionary<string, string> args);

        void OnRemoteCloseRequested(object requestCorrelator, IDictionary<string, string> args);

        void OnDisplayHelp(IDictionary<string, string> args);
    }
}
