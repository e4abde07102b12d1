/*
 * A breadcrumb entry exposes a display name and an image.
 */
using System.Windows.Controls;

namespace Talrotro.OfficeTools.WPF.Controls
{
    public interface IBreadCrumb
    {
        string ItemName { get; }
        Image Image { get; }
    }
}
