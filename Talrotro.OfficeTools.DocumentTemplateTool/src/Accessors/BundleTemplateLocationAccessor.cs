/*
 * Downloads a template from a bundle store reached through a public proxy. It asks for the
 * template by bundle name, version and file name, and expects a 308 redirect whose Location is
 * appended to the proxy URL and downloaded. The downloaded file is saved into a Talrotro/data
 * folder under the temp path, and that local path is returned. Null comes back when the proxy is
 * unknown, when the name would escape the data folder, when any download step throws, or when the
 * first request does not end in a 308.
 */
using System;
using System.IO;
using System.Net;

using NLog;
using Talrotro.OfficeTools.DataModel;
using Talrotro.Util;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
    public class BundleTemplateLocationAccessor : ITemplateLocationAccessor
    {
        public string GetTemplateLocation(DbgTemplate metadata)
        {
            // The proxy host and port come from the native add-in import. Without them no URL can
            // be built, so the method logs and returns null.
            if (!BofaddinImports.GetPublicProxyHostNameAndPort(out var proxyUrl))
            {
                LogManager.GetCurrentClassLogger().Error("Failed to get proxy url");
                return null;
            }

            // With proxy P, bundle B, version 3 and name T.xlsx, this gives P/B/version/3/T.xlsx.
            var url = $"{proxyUrl}/{metadata.bundleName}/version/{metadata.bundleVersion}/{metadata.name}";

            string filname = null;

            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            try
            {
                // The code relies on the expected 308 reply arriving as a WebException. A plain
                // success response leaves filname null.
                webRequest.GetResponse();
            }
            catch (WebException webException)
            {
                // Response is null when no HTTP reply was received at all, such as on a connection
                // failure.
                var redirect = webException.Response;
                // Mono fails a 308 without handing the response on; asked without redirects, it returns it.
                if (redirect == null && webException.Status == WebExceptionStatus.UnknownError)
                {
                    // A new request object is needed because the first one has already been used.
                    // If this retry fails as well, redirect stays null and the method returns
                    // null.
                    var again = (HttpWebRequest)WebRequest.Create(url);
                    again.AllowAutoRedirect = false;
                    try { redirect = again.GetResponse(); } catch (WebException) { }
                }
                if (redirect != null)
                {
                    try
                    {
                        // Any status other than 308 skips the download, and the method returns
                        // null after finally closes the response.
                        if (((HttpWebResponse)redirect).StatusCode == (HttpStatusCode)308)
                        {
                            // Location is treated as a path relative to the proxy. For example,
                            // /files/abc becomes P/files/abc below.
                            string redirectToS3Url = redirect.Headers["location"];
                            redirect.Close();

                            var downloadWebRequest = WebRequest.Create(proxyUrl + redirectToS3Url);
                            using (var response = downloadWebRequest.GetResponse())
                            {
                                // The trailing separator lets the file path be formed by plain
                                // concatenation with the template name.
                                var dataFolder = Path.Combine(Path.GetTempPath(), "Talrotro", "data") + Path.DirectorySeparatorChar;
                                // CreateDirectory does nothing if the folder already exists.
                                Directory.CreateDirectory(dataFolder);
                                var tempPath = $"{dataFolder}{metadata.name}";

                                // A name such as ..\x.xlsx resolves to Talrotro\x.xlsx, outside
                                // data, so it is rejected before anything is written.
                                if (!IsInsideFolder(tempPath, dataFolder))
                                {
                                    LogManager.GetCurrentClassLogger().Error($"Template name '{metadata.name}' does not resolve to a file in '{dataFolder}'");
                                    return null;
                                }

                                // File.Create overwrites any earlier download with the same name.
                                using (var fileStream = File.Create(tempPath))
                                {
                                    using (var stream = response.GetResponseStream())
                                    {
                                        stream.CopyTo(fileStream);
                                        stream.Close();
                                    }

                                    // The path is recorded only after the whole body has been
                                    // copied.
                                    filname = tempPath;
                                    fileStream.Close();
                                }

                                response.Close();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the download or file steps is logged and returns null.
                        // The finally block still closes the redirect response.
                        LogManager.GetCurrentClassLogger().ErrorException($"Failed to download bundle from '{url}'", ex);
                        return null;
                    }
                    finally
                    {
                        redirect.Close();
                    }
                }
            }

            return filname;
        }

        /// <summary>
        /// The folder is normalized to exactly one trailing separator, so a path under a folder
        /// named dataX does not match data. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }
    }
}
