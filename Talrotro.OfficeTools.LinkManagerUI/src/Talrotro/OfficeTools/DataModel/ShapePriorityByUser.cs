/*
 * User priority levels; by value, Lower (5) ranks below Normal (10) and Elevated (100).
 */
namespace Talrotro.OfficeTools.DataModel
{
    public enum ShapePriorityByUser
    {
        NormalPriority = 10,
        ElevatedPriority = 100,
        LowerPriority = 5,
    }
}
