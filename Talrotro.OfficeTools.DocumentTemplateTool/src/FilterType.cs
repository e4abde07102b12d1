namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    /// <summary>
    /// Implements Select by Date Changes Filtering (Pre-configured date ranges).
    /// </summary>
    public enum FilterType : int
	{
		/// <summary>
		/// The numeric values are fixed explicitly, so they must stay stable.
		/// </summary>
		SinceInception = 0,
		SinceAWeekAgo = 1,		
		SinceAMonthAgo = 2,
        Custom = 3,
        CustomSelection = 4
	}
}
