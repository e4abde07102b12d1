namespace Talrotro.OfficeTools.UIProcess
{
	/// <summary>
	/// Base of the wizard controllers whose pages pick spreadsheet ranges (the chart wizard's
	/// ChartWizardController derives from it).
	/// </summary>
	public class RangeController : Microsoft.ApplicationBlocks.UIProcess.ControllerBase
	{
	}
}
