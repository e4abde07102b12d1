/*
 * Produces the template inventory by downloading it through the web-service accessor and keeping
 * only templates whose progid matches an Excel application in the smart host. The filtered library
 * can then be turned into a hierarchy. Both parameterless overloads use the current UI culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using Talrotro.OfficeTools.DataModel;
using Talrotro.SmartClient.RemoteServices;
using NLog;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Accessors
{
	public class SmartClientTemplateInventoryAccessor : ITemplateInventoryAccessor
	{
		private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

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
			// Downloading is delegated to the web-service accessor; the library it returns is
			// filtered and then returned itself.
			var templateAccessor = TemplateLibraryAccessorFacade.GetWebServiceTemplateInventoryAccessor();
			var templateLibrary = templateAccessor.GetTemplateInventory(culture);
			
			var transformedTemplates = new List<DbgService.Template>(templateLibrary.DBGTemplates.Length);
			foreach(var template in templateLibrary.DBGTemplates)
			{
				// Each template is tested against every Excel application, and the break on the
				// first match adds it at most once. Templates that match no application are
				// dropped.
				foreach (var app in SmartHost.Applications.Excel)
				{
					// For example, "Talrotro.TemplateLibrary.Budget" gives "Budget"; an id with no
					// dot gives LastIndexOf -1, so the whole id is kept.
					var shortId = app.ProgId.Substring(app.ProgId.LastIndexOf('.') + 1);
					if (string.Equals(template.progid, shortId, StringComparison.OrdinalIgnoreCase) ||
						string.Equals(template.progid, app.ProgId, StringComparison.OrdinalIgnoreCase))
					{
						transformedTemplates.Add(template);
						break;
					}
				}
			}

			// Replaces the library's template array with the kept templates, in their downloaded
			// order.
			templateLibrary.DBGTemplates = transformedTemplates.ToArray();

			return templateLibrary;
		}
	}
}
