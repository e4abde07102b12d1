/*
 * Defines the contract for getting a template's preview image, with an overload that takes an
 * explicit culture. PreviewType has a single value, Thumbnail, used by the Preview XML attribute.
 */
using System.Drawing;


using Talrotro.OfficeTools.DataModel;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
    public enum PreviewType
    {
        Thumbnail,
    }

    public interface IScreenPreviewAccessor
    {
        Image GetScreenPreview(DbgTemplate metadata);

        Image GetScreenPreview(DbgTemplate metadata, System.Globalization.CultureInfo culture);
    }
}
