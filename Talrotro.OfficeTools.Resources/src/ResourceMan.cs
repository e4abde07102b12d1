/*
 * Loads each embedded PNG on its first request and caches it, so later calls for the same
 * identifier return the same Image; the lock keeps concurrent first requests from loading twice.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Talrotro.OfficeTools.Resources
{
	public enum ImageIdentifier
	{
		RealtimeFieldType,
		DatasetFieldType,
		HistoricalFieldType
	}

	/// <summary>
	/// The shared images of the Office tools, embedded in this assembly and loaded once.
	/// </summary>
	public static class ResourceMan
	{
		private static readonly Dictionary<ImageIdentifier, Image> _images = new Dictionary<ImageIdentifier, Image>();

		public static Image GetImage(ImageIdentifier id)
		{
			lock (_images)
			{
				Image image;
				if (!_images.TryGetValue(id, out image))
				{
					// RealtimeFieldType maps to
					// "Talrotro.OfficeTools.Resources.RealtimeFieldType.png".
					using (var stream = typeof(ResourceMan).Assembly.GetManifestResourceStream("Talrotro.OfficeTools.Resources." + id + ".png"))
					using (var loaded = Image.FromStream(stream))
					{
						// The Bitmap copy stays usable after the stream is disposed.
						image = new Bitmap(loaded);
					}
					_images[id] = image;
				}
				return image;
			}
		}
	}
}
