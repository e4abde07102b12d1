/*
 * Fetches a template manifest from a SOAP web service and deserializes the returned XML into a
 * TemplateLibrary, which the hierarchy methods pass to DbgTemplateHierarchyFactory. The
 * constructor fixes the service URL and manifest base name, and the default constructor uses the
 * production URL with the V4 manifest. Any failure while fetching or parsing is logged and
 * rethrown as a TemplateRequestException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using Talrotro.OfficeTools.DataModel;
using Talrotro.SCIF;
using NLog;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
	public class WebServiceTemplateInventoryAccessor : ITemplateInventoryAccessor
	{
		public static string PRODUCTION_URL = "http://127.0.0.1:8290/webservices/faweb/DbgServices/Service.asmx";
		public static string DEVELOPMENT_URL = "http://203.0.113.57:80/webservices/faweb/DbgServices/Service.asmx";
		/// <summary>
		/// These are manifest base names; GetTemplateInventory appends the culture suffix and
		/// ".xml".
		/// </summary>
		public static string V2_MANIFEST = "DbgTemplates2";
		public static string V3_MANIFEST = "DbgTemplates3";
		public static string V4_MANIFEST = "DbgTemplates4";

		private string _serviceUrl;
		private string _manifestFile;

		public WebServiceTemplateInventoryAccessor() : this(PRODUCTION_URL, V4_MANIFEST)
		{
		}

		public WebServiceTemplateInventoryAccessor(string url, string manifest)
		{
			_serviceUrl = url;
			_manifestFile = manifest;
		}

		public DbgTemplateHeirarchy GetTemplateHierarchy()
		{
			return GetTemplateHierarchy(CultureInfo.CurrentUICulture);
		}

		public DbgTemplateHeirarchy GetTemplateHierarchy(CultureInfo culture)
		{
			var heirarchy = new DbgTemplateHeirarchy();
			var inventory = GetTemplateInventory(culture);
			DbgTemplateHierarchyFactory.PopulateHierarchy(inventory, heirarchy);
			return heirarchy;
		}

		public DbgService.TemplateLibrary GetTemplateInventory()
		{
			return GetTemplateInventory(CultureInfo.CurrentUICulture);
		}

		public DbgService.TemplateLibrary GetTemplateInventory(CultureInfo culture)
		{
			DbgService.TemplateLibrary templateLibrary;
			// The named connection group lets this request's connections be closed by name once
			// the response is parsed.
			var client = new DbgService.Service {ConnectionGroupName = "DbgServices"};
			try
			{
				// The literal text "8290" in the URL is replaced by the port from SCPortFactory; a
				// URL without that text is used unchanged.
				client.Url = _serviceUrl.Replace("8290", SCPortFactory.Factory().Value.ToString());
				// With manifest "DbgTemplates4", any English culture such as en-US or en-GB
				// requests "DbgTemplates4.xml", and de-DE requests "DbgTemplates4_de-DE.xml".
				string templates = string.Format("{0}{1}.xml", _manifestFile, (culture.TwoLetterISOLanguageName == "en")? "":"_"+culture.Name);
				var result = client.GetDbgTemplates(templates);
				using (var reader = new StringReader(result))
				{
					templateLibrary = (DbgService.TemplateLibrary) new XmlSerializer(typeof(DbgService.TemplateLibrary)).Deserialize(reader);
				}
				// Runs only after a successful parse and releases the pooled connections for this
				// service point.
				ServicePointManager.FindServicePoint(new Uri(client.Url)).CloseConnectionGroup("DbgServices");
			}
			catch (WebException e)
			{
				// Network and HTTP failures are reported separately from other errors.
				LogManager.GetCurrentClassLogger().ErrorException("DBG Template request web exception while requesting " + client.Url, e);
				throw new TemplateRequestException("DBG Template request web exception", e);
			}
			catch (Exception e)
			{
				// All other errors, including XML deserialization failures, are wrapped with their
				// message prefixed by "CatchAll:".
				LogManager.GetCurrentClassLogger().ErrorException("CatchAll exception while requesting " + client.Url, e);
				throw new TemplateRequestException("CatchAll:" + e.Message, e);
			}

			return templateLibrary;
		}
	}
}
