/*
 * Shape update statuses numbered 0 to 6 in reverse declaration order, so
 * default(ShapeUpdateStatus) is Locked.
 */
namespace Talrotro.OfficeTools.DataModel
{
    public enum ShapeUpdateStatus
    {
        NoAction = 6,
        NoAlternative = 5,
        ClickForAction = 4,
        Updating = 3,
        Updated = 2,
        Current = 1,
        Locked = 0,
    }
}
