namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    /// <summary>
    /// Implements category filtering
    /// </summary>
    public enum CategoryFilterType
    {
        /// <summary>
        /// Dimensions by which the template list can be filtered by category.
        /// </summary>
        Market,
        Player,
        ModelType,
        NA,
    }
}
