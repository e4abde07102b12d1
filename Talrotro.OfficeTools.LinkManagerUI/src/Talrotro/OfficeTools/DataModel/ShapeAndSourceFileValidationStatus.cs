/*
 * Validation states for a shape and source file pair, numbered 1 to 4.
 */
namespace Talrotro.OfficeTools.DataModel
{
    public enum ShapeAndSourceFileValidationStatus
    {
        StillValidating = 1,
        Valid,
        Invalid,
        NotAccessible,
    }
}
