/*
 * Fetches one named item of a versioned bundle through a proxy and passes its response stream to a
 * caller-supplied handler, whose return value becomes the result. The first request, to
 * proxy/bundleId/version/major/item, is expected to end in a WebException that carries HTTP 308;
 * the location it names is then requested from the proxy and read. A missing proxy address, or any
 * other WebException, is logged and gives false.
 */
using System;
using System.IO;
using System.Net;
using NLog;

namespace Talrotro.Util.RPlusBundle
{
    public static class RPlusBundleUtils
    {
        public static bool TryGetRplusBundleItem(
            string bundleId, 
            int bundleMajorVersion, 
            string bundleItemName,
            Func<Stream, bool> streamHandlerFunc)
        {
            if (!BofaddinImports.GetPublicProxyHostNameAndPort(out var bundleProxyUrl))
            {
                LogManager.GetCurrentClassLogger().Error("TryGetRplusBundleItem: cannot get proxy url.");
                return false;
            }
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(
                    $"{bundleProxyUrl}/{bundleId}/version/{bundleMajorVersion}/{bundleItemName}");
                request.AllowAutoRedirect = true;
                // Only the outcome of the request is used; the response is disposed straight away
                // and its body is never read.
                request.GetResponse().Dispose();
            }
            catch (WebException e)
            {
                if (e.Response is HttpWebResponse httpResponse && httpResponse.StatusCode == (HttpStatusCode)308)
                {
                    // The location value is appended to the proxy address, so it is treated as a
                    // path under that address and not as a full URL.
                    var location = e.Response.Headers["location"];
                    e.Response.Close();
                    using (var response = WebRequest.Create(bundleProxyUrl + location).GetResponse())
                        using (var stream = response.GetResponseStream())
                        {
                            return streamHandlerFunc(stream);
                        }
                }
                else
                {
                    e.Response?.Close();
                    LogManager.GetCurrentClassLogger().Error("TryGetRplusBundleItem: unexpected response from bundle service.");
                }
            }
            return false;
        }
    }
}
