/*
 * Fills a DbgTemplateHeirarchy from a TemplateLibrary; the metadata overload first converts
 * through ToTemplateLibrary, keeping derivative or non-derivative templates. Each template is
 * normalised in place, then stored by position and by upper-cased name, and its players are
 * collected. It is then filed into category folders that Folder creates on demand, with a
 * sub-category folder nested under its main one.
 */
using System;
using System.IO;
using System.Linq;
using Talrotro.OfficeTools.DataModel.DbgService;

namespace Talrotro.OfficeTools.DataModel
{
    /// <summary>
    /// Builds a DbgTemplateHeirarchy from the template library (web service form) or from the
    /// localized metadata of the template service.
    /// </summary>
    public static class DbgTemplateHierarchyFactory
    {
        /// <summary>Takes the areas of the wanted kind (derivative or not) from the metadata.</summary>
        public static void PopulateHierarchy(Xltsvsvc.localizedTemplateMetadata_t metadata, DbgTemplateHeirarchy hierarchy, bool isDerivTemplates)
        {
            PopulateHierarchy(Xltsvsvc.localizedTemplateMetadata_t.ToTemplateLibrary(metadata, isDerivTemplates), hierarchy);
        }

        /// <summary>
        /// Numbers the templates (arrayIndex is the position in Templates), includes them all,
        /// files each under its categories and names its clients.
        /// </summary>
        public static void PopulateHierarchy(TemplateLibrary library, DbgTemplateHeirarchy hierarchy)
        {
            // References are keyed by id, so a later one with the same id replaces the earlier.
            foreach (var reference in library.References ?? new TemplateLibraryReferencesR[0])
            {
                hierarchy.DisplayTexts[reference.id] = reference;
            }
            var templates = library.DBGTemplates ?? new Template[0];
            hierarchy.Templates = new DbgTemplate[templates.Length];
            for (int i = 0; i < templates.Length; i++)
            {
                DbgTemplate template = templates[i];
                // The templates themselves are changed, not copied, so arrayIndex matches the slot
                // in hierarchy.Templates.
                template.arrayIndex = i;
                template.isIncluded = true;
                // A missing title falls back to the name, and missing arrays become empty, so the
                // loops below need no null checks.
                template.title = template.title ?? template.name;
                template.type = TypeOf(template.name);
                template.players = template.players ?? new string[0];
                template.categories = template.categories ?? new Category[0];
                template.modelTypes = template.modelTypes ?? new string[0];
                hierarchy.Templates[i] = template;
                // Keyed by trimmed, upper-cased name: " budget.xls" is found as "BUDGET.XLS", and
                // a later template of the same name replaces the earlier entry.
                hierarchy.TemplatesByName[template.name.Trim().ToUpper()] = template;
                foreach (var player in template.players)
                {
                    // The dictionary keeps each player once, however many templates name it.
                    hierarchy.Players[player] = player;
                }
                foreach (var category in template.categories)
                {
                    var folder = Folder(hierarchy.Categories, category.main);
                    if (!string.IsNullOrEmpty(category.sub))
                    {
                        // With a sub-category, the template is filed only in the sub folder, not
                        // in the main folder itself.
                        folder = Folder(folder.SubCategories, category.sub);
                    }
                    folder.Templates.Add(template);
                }
            }
        }

        private static DbgTemplateCategory Folder(System.Collections.Generic.Dictionary<string, DbgTemplateCategory> folders, string name)
        {
            DbgTemplateCategory folder;
            if (!folders.TryGetValue(name, out folder))
            {
                folders[name] = folder = new DbgTemplateCategory { Name = name };
            }
            return folder;
        }

        private static DbgTemplateType TypeOf(string name)
        {
            // The extension is lower-cased, stripped of its dot and matched exactly against the
            // enum names; a name with no extension, or with an unlisted one, falls back to xls.
            var extension = Path.GetExtension(name ?? "").TrimStart('.').ToLower();
            return Enum.GetNames(typeof(DbgTemplateType)).Contains(extension)
                ? (DbgTemplateType)Enum.Parse(typeof(DbgTemplateType), extension) : DbgTemplateType.xls;
        }
    }
}
