/*
 * Fetches localized template metadata by POSTing an XML request to a remote service, then builds a
 * template hierarchy from the response. The culture-less overloads use the current UI culture.
 * GetTemplateHierarchy passes the deserialized metadata and the constructor's derivative flag to
 * DbgTemplateHierarchyFactory.PopulateHierarchy, which fills a freshly created hierarchy. Request
 * and response failures are not caught here, so they reach the caller as exceptions.
 */
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DataModel.DbgService;
using ProxyUrls = Talrotro.SmartClient.RemoteServices.SmartHost.ProxyUrls;
using LanguageUtil = Talrotro.Util.LanguageUtil;
using Xltsv = Talrotro.OfficeTools.DataModel.Xltsvsvc;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
    public partial class BasvTemplateInventoryAccessor : ITemplateInventoryAccessor
    {
        /// <summary>
        /// Set once at construction and passed unchanged to the hierarchy factory on every call.
        /// </summary>
        private readonly bool _isDerivTemplates;

        public BasvTemplateInventoryAccessor(bool isDerivTemplates = false)
        {
            _isDerivTemplates = isDerivTemplates;
        }

        public DbgTemplateHeirarchy GetTemplateHierarchy()
        {
            return GetTemplateHierarchy(CultureInfo.CurrentUICulture);
        }

        public DbgTemplateHeirarchy GetTemplateHierarchy(CultureInfo culture)
        {
            var hierarchy = new DbgTemplateHeirarchy(false);

            // Nothing is cached, so each call makes a new web request for the metadata.
            DbgTemplateHierarchyFactory.PopulateHierarchy(GetTemplateMetadata(culture), hierarchy, _isDerivTemplates);

            return hierarchy;
        }

        public TemplateLibrary GetTemplateInventory()
        {
            return GetTemplateInventory(CultureInfo.CurrentUICulture);
        }

        private Xltsv.localizedTemplateMetadata_t GetTemplateMetadata(CultureInfo culture)
        {
            Xltsv.localizedTemplateMetadata_t templateAreasMetadata = null;

            string url = "http://templates.example:10799/xltsvsvc/1/2";

            // The language string is concatenated into the XML as is, so the service receives
            // whatever LanguageUtil returns for the culture.
            string body = @"<Request xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns=""http://schemas.example/xltsvsvc"">" +
                "    <getLocalizedTemplateLibraryMetadata2Request>" +
                "        <langString>" + LanguageUtil.GetGarnetoLanguageString(culture) + "</langString>" +
                "    </getLocalizedTemplateLibraryMetadata2Request>" +
            "</Request>";

            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.Method = "POST";
            webRequest.Proxy = new WebProxy(ProxyUrls.HFN);

            // ContentLength is set from this same array, so the header matches the bytes written
            // below.
            byte[] bytes = Encoding.ASCII.GetBytes(body);
            webRequest.ContentType = "text/xml";
            webRequest.ContentLength = bytes.Length;
            // The timeout is in milliseconds, so 31000 is 31 seconds. On expiry, GetRequestStream
            // or GetResponse throws a WebException that propagates to the caller.
            webRequest.Timeout = 31000;

            // The body must be fully written and the stream closed before GetResponse is called,
            // or the request is not complete.
            using (var os = webRequest.GetRequestStream())
            {
                os.Write(bytes, 0, bytes.Length);
                os.Close();
            }

            // A non-success HTTP status makes GetResponse throw a WebException, which is not
            // handled here.
            using (var httpResp = (HttpWebResponse)webRequest.GetResponse())
            {
                using (var stm = httpResp.GetResponseStream())
                {
                    // Deserialization must finish inside this block, while the response stream is
                    // still open.
                    templateAreasMetadata = XltsvsvcSerializer.DeserilializeTemplateMetadata(stm, false);
                    stm.Close();
                }

                httpResp.Close();
            }

            return templateAreasMetadata;
        }
    }
}
