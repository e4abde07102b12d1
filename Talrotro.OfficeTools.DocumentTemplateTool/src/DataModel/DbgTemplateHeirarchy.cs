using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Talrotro.OfficeTools.DataModel.DbgService;

namespace Talrotro.OfficeTools.DataModel
{
    /// <summary>A market (or sub-category) folder and the templates filed under it.</summary>
    public class DbgTemplateCategory
    {
        public string Name;
        public Dictionary<string, DbgTemplateCategory> SubCategories = new Dictionary<string, DbgTemplateCategory>();
        public List<DbgTemplate> Templates = new List<DbgTemplate>();
    }

    /// <summary>
    /// The template library as the dialog shows it: categories by market id, clients, display
    /// texts from the library's references, and lookups by index and by name.
    /// </summary>
    public class DbgTemplateHeirarchy
    {
        public DbgTemplateHeirarchy() : this(false)
        {
        }

        /// <param name="isDerivTemplates">True for the derivatives library.</param>
        public DbgTemplateHeirarchy(bool isDerivTemplates)
        {
            IsDerivTemplates = isDerivTemplates;
        }

        public bool IsDerivTemplates { get; private set; }

        /// <summary>Top-level categories keyed by their Name (the market id).</summary>
        public Dictionary<string, DbgTemplateCategory> Categories = new Dictionary<string, DbgTemplateCategory>();

        /// <summary>Reference entries (id and display text) keyed by id, in the library's order.</summary>
        public Dictionary<string, TemplateLibraryReferencesR> DisplayTexts = new Dictionary<string, TemplateLibraryReferencesR>();

        /// <summary>Client ids used by the templates.</summary>
        public Dictionary<string, string> Players = new Dictionary<string, string>();

        public DbgTemplate[] Templates = new DbgTemplate[0];

        /// <summary>Templates keyed by name, trimmed and upper-cased.</summary>
        public Dictionary<string, DbgTemplate> TemplatesByName = new Dictionary<string, DbgTemplate>();

        /// <summary>
        /// Returns the values of the given entries, those whose key is a reference id first, in
        /// the references' order, then the others by key.
        /// </summary>
        public ArrayList OrderDisplay(Dictionary<string, object> items)
        {
            var ordered = new ArrayList();
            foreach (var id in DisplayTexts.Keys)
            {
                object value;
                if (items.TryGetValue(id, out value))
                {
                    ordered.Add(value);
                }
            }
            foreach (var key in items.Keys.Where(k => !DisplayTexts.ContainsKey(k)).OrderBy(k => k, StringComparer.Ordinal))
            {
                ordered.Add(items[key]);
            }
            return ordered;
        }

        /// <summary>The display text of a reference id, or the id itself when it has none.</summary>
        public string FindDisplayName(string id)
        {
            TemplateLibraryReferencesR reference;
            return id != null && DisplayTexts.TryGetValue(id, out reference) && reference.text != null ? reference.text : id;
        }
    }
}
