namespace Talrotro.OfficeTools.CLRHost
{
	/// <summary>
	/// The reply path of an action: the Excel side answers a request sent through
	/// IToolClient.AsyncInvokeAction by calling this on the tool that sent it.
	/// </summary>
	public interface IAsyncInvokeReturn
	{
		void AsyncInvokeActionReturned(string[] parameters);
	}

	/// <summary>
	/// The host's client handed to a tool: sends an action to the Excel side.
	/// </summary>
	public interface IToolClient
	{
		void AsyncInvokeAction(IAsyncInvokeReturn callback, string[] parameters);
	}
}
