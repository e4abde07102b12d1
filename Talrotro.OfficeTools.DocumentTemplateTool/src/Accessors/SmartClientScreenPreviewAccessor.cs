/*
 * Builds a screen preview image for a template. It resolves the template's progid to an Excel
 * application registered with the smart host, deserializes that application's latest-version
 * metadata into a list of previews, and decodes the first preview's base64 content into an Image.
 * Each failure point logs a warning and hands the same metadata and culture to a new
 * DefaultScreenPreviewAccessor: a missing progid, an unknown application, a metadata read error,
 * no previews, empty content, or an undecodable image. The culture only affects the logs and the
 * fallback, not which preview is chosen.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DataModel.Schemas;
using Talrotro.SmartClient.RemoteServices;
using NLog;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
	public class SmartClientScreenPreviewAccessor : IScreenPreviewAccessor
	{
		/// <summary>
		/// Uses the current UI culture, which here only reaches the logs and the default fallback.
		/// </summary>
		public Image GetScreenPreview(DbgTemplate metadata)
		{
			return GetScreenPreview(metadata, CultureInfo.CurrentUICulture);
		}

		public Image GetScreenPreview(DbgTemplate metadata, CultureInfo culture)
		{
			var progid = metadata.progid;
			if (string.IsNullOrEmpty(progid))
			{
				LogManager.GetCurrentClassLogger().Warn("No ProgID for '{0}' '{1}'", metadata.name, culture);
				return new DefaultScreenPreviewAccessor().GetScreenPreview(metadata, culture);
			}

			// A progid without a dot is treated as short and gets the library prefix, so "Budget"
			// becomes "Talrotro.TemplateLibrary.Budget"; dotted ids are used as given.
			progid = progid.Contains(".") ? progid : string.Format("Talrotro.TemplateLibrary.{0}", progid);
			var app = SmartHost.Applications.Excel[progid];
			if (app == null)
			{
				LogManager.GetCurrentClassLogger().Warn("No application found for '{0}' '{1}'", metadata.progid, culture);
				return new DefaultScreenPreviewAccessor().GetScreenPreview(metadata, culture);
			}

			Preview[] previews = null;
			try
			{
				// Only the latest version's metadata is read, and the reader is disposed before
				// the previews array is examined.
				using (var reader = app.OpenMetadata(app.Versions.Latest))
				{
					var serializer = new XmlSerializer(typeof(AvailablePreviews));
					var availablePreviews =  (AvailablePreviews)serializer.Deserialize(reader);
					previews = availablePreviews.Previews;
				}
			}
			catch (Exception e)
			{
				LogManager.GetCurrentClassLogger().WarnException(
					string.Format("Failed retreiving smartclient metadata for '{0}' '{1}'", metadata.progid, culture), e);
				return new DefaultScreenPreviewAccessor().GetScreenPreview(metadata, culture);
			}

			// A null or zero-length previews array both count as having no preview.
			if (previews == null || previews.Length < 1)
			{
				LogManager.GetCurrentClassLogger().Warn("No preview for '{0}' '{1}'", metadata.name, culture);
				return new DefaultScreenPreviewAccessor().GetScreenPreview(metadata, culture);
			}

			// Only the first preview is used, and any further entries are ignored.
			var base64Image = previews[0].Value;
			if(string.IsNullOrEmpty(base64Image))
			{
				LogManager.GetCurrentClassLogger().Warn("No preview for '{0}' '{1}'", metadata.name, culture);
				return new DefaultScreenPreviewAccessor().GetScreenPreview(metadata, culture);
			}
			try
			{
				// Invalid base64 throws here and is caught below, giving the default preview.
				// The image keeps reading from its stream, so the stream stays open for the image's lifetime.
				var imageStream = new MemoryStream(Convert.FromBase64String(base64Image));
				return Image.FromStream(imageStream);
			}
			catch (Exception e)
			{
				LogManager.GetCurrentClassLogger().WarnException(
					string.Format("Failed decoding preview for '{0}' '{1}'", metadata.name, culture), e);
				return new DefaultScreenPreviewAccessor().GetScreenPreview(metadata, culture);
			}
		}
	}
}
