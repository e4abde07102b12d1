using System;
using System.Drawing;
using System.IO;
using System.Net;

using NLog;
using ProxyUrls = Talrotro.SmartClient.RemoteServices.SmartHost.ProxyUrls;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
    public class HttpScreenPreviewAccessor : IScreenPreviewAccessor
    {
        public Image GetScreenPreview(DataModel.DbgTemplate metadata)
        {
            return GetScreenPreview(metadata, System.Globalization.CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Any failure is logged as a warning and replaced by the default image, so this never
        /// returns null.
        /// </summary>
        public Image GetScreenPreview(DataModel.DbgTemplate metadata, System.Globalization.CultureInfo culture)
        {
            try
            {
                var webRequest = (HttpWebRequest)WebRequest.Create($"http://media.example:8220/?a={metadata.imageid}&p=ImgRaw");
                webRequest.Proxy = new WebProxy(ProxyUrls.HFN);

                var bytes = WebHelper.LoadBinaryPayloadFrom(webRequest.GetResponse());

                // The buffer is fully loaded before decoding, so nothing here depends on the
                // response stream.
                // The image keeps reading from this stream for its lifetime, so it is not disposed here.
                Stream resultingStream = new MemoryStream(bytes, false);
                return Image.FromStream(resultingStream);
            }
            catch (Exception exception)
            {
                LogManager.GetCurrentClassLogger().WarnException($"Failed loading screen preview from '{metadata.imageid}' '{culture}'", exception);
            }

            return new DefaultScreenPreviewAccessor().GetScreenPreview(metadata, culture);
        }
    }
}
