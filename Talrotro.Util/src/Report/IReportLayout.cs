namespace Talrotro.Util.Report
{
    /// <summary>
    /// Provides more details about why report fragment is rendered at 'layout' time - when all
    /// updated values logged into the data store (S-Cell DB).
    /// </summary>
    /// <remarks>
    /// Why it is required to determine an ordinal position of the fragment?
    /// Let's say we request multiple fragments for the same entity (as it happens often) -
    /// session type, price type, etc. In this case we will have more than one data entry
    /// and any one of them can be in the reference collection. 2 reasons to provide distinction:
    /// 1.We can compare more than one same-named data entries between each other and find out
    ///   that we need to render them at different spot on the sheet.
    /// 2.After the data backup restored, it is required to build reference/layout collection
    ///   from both reference and current data collections to find out what corresponding
    ///   cells for the tagged values to render the backuped fragments.
    /// </remarks>
    public interface IReportLayout
    {
        /// <summary>
        /// Number of fragments; valid indexes for TopLeft and Values run from 0 to Count - 1.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Sheet position where fragment at this index starts; its values follow from here.
        /// </summary>
        Offset TopLeft(int index);

        /// <summary>
        /// Data of the same fragment whose origin TopLeft(index) returns.
        /// </summary>
        IReportData Values(int index);
    }
}
