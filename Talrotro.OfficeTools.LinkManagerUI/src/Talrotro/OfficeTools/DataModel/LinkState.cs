/*
 * Lists the link states a shape update can show; numbering starts at 1, so default(LinkState) is
 * not a named member.
 */
namespace Talrotro.OfficeTools.DataModel
{
    public enum LinkState
    {
        NewerSourcesFound = 1,
        BrokenLink,
        CurrentLink,
        ChangedTo,
        NotCurrent,
        OpenWorkbook,
        DealMavenReady,
        DealMavenBroken,
        DealMavenConverted,
        GroupedShape
    }
}
