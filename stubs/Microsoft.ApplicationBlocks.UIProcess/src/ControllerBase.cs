// Stands in for the UI Process Application Block's controller base (Microsoft.ApplicationBlocks.UIProcess, a
// modified copy the product carried): a task's controller reaches its state and navigator.
namespace Microsoft.ApplicationBlocks.UIProcess
{
    public class ControllerBase
    {
        /// <summary>Set by the navigator that starts the controller's task.</summary>
        public Navigator Navigator { get; internal set; }

        public State.State State
        {
            get { return Navigator == null ? null : Navigator.CurrentState; }
        }
    }
}
