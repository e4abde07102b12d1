// Stand-in for the terminal's field catalogue behind the fields service: read from a text file
// (FieldsCatalogue.txt) and searched the way the service answers the proxy's requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Talrotro.Api.FieldsProxy
{
    internal sealed class FieldCatalogue
    {
        private sealed class Category
        {
            public string Id, ParentId, Definition;
        }

        private sealed class Field
        {
            public string CategoryId, ExtendedDescription;
            public FieldIdentity Identity;
        }

        private readonly List<Category> _categories = new List<Category>();
        private readonly List<Field> _fields = new List<Field>();

        public static string DefaultPath()
        {
            var path = Environment.GetEnvironmentVariable("TALROTRO_FIELDS_CATALOGUE");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FieldsCatalogue.txt");
            }
            return path;
        }

        /// <summary>
        /// Lines: "C|id|parent id (empty for a root)|definition" and
        /// "F|id|category id|mnemonic|definition|prop=value;prop=value|extended description".
        /// </summary>
        public static FieldCatalogue Load(string path)
        {
            var catalogue = new FieldCatalogue();
            foreach (var line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                var parts = line.Split('|');
                if (parts[0] == "C")
                {
                    catalogue._categories.Add(new Category { Id = parts[1], ParentId = parts[2].Length == 0 ? null : parts[2], Definition = parts[3] });
                }
                else if (parts[0] == "F")
                {
                    var props = parts[5].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(p => p.Split('='))
                        .Select(kv => new PropertyValue { id = kv[0], value = kv[1] }).ToArray();
                    catalogue._fields.Add(new Field
                    {
                        CategoryId = parts[2],
                        ExtendedDescription = parts[6],
                        Identity = new FieldIdentity { Id = parts[1], Mnemonic = parts[3], Definition = parts[4], properties = props }
                    });
                }
            }
            return catalogue;
        }

        public FieldsServiceDesktopResponse CategorySearch(BaseSearchSpecification spec)
        {
            var wanted = _fields.Where(f => Matches(f, spec)).ToList();
            var items = new List<ResponseItem>();
            // Categories that hold a wanted field somewhere below them, then the fields directly here.
            foreach (var c in _categories.Where(c => c.ParentId == spec.RootCategory))
            {
                if (wanted.Any(f => IsUnder(f.CategoryId, c.Id)))
                {
                    items.Add(Item(new CategorySearchResponse { categoryValue = new CategoryValue { Item = new CategoryResponseInfo { Id = c.Id, Definition = c.Definition } } }));
                }
            }
            foreach (var f in wanted.Where(f => f.CategoryId == spec.RootCategory))
            {
                items.Add(Item(new CategorySearchResponse { categoryValue = new CategoryValue { Item = Identity(f, spec.returnProperties) } }));
            }
            return items.Count == 0 ? NoMatch() : Ok(items);
        }

        public FieldsServiceDesktopResponse FieldsSearch(BaseSearchSpecification spec)
        {
            var wanted = _fields.Where(f => Matches(f, spec) && (spec.RootCategory == null || IsUnder(f.CategoryId, spec.RootCategory))).ToList();
            if (wanted.Count == 0)
            {
                return NoMatch();
            }
            int offset = spec.Window == null ? 0 : spec.Window.Offset;
            int count = spec.Window == null ? wanted.Count : spec.Window.Count;
            var page = wanted.Skip(offset).Take(count).Select(f => Item(new FieldsSearchResponse
            {
                FieldInfo = new FieldInfo { Identity = Identity(f, spec.returnProperties), ExtendedDescription = f.ExtendedDescription },
                CategoryInfo = CategoryPath(f.CategoryId)
            })).ToList();
            // Past the last page: success without items.
            return page.Count == 0 ? new FieldsServiceDesktopResponse { Status = new ResponseStatus() } : Ok(page);
        }

        public FieldsServiceDesktopResponse Lookup(FieldLookupSpecification spec)
        {
            var items = new List<ResponseItem>();
            foreach (var id in spec.LookupIds)
            {
                var key = Convert.ToString(id.Item);
                var f = _fields.FirstOrDefault(x => id.ItemElementName == ItemChoiceType.Id ? x.Identity.Id == key : string.Equals(x.Identity.Mnemonic, key, StringComparison.OrdinalIgnoreCase));
                if (f != null)
                {
                    items.Add(Item(new FieldLookupResponse { FieldInfo = new FieldInfo { Identity = Identity(f, true), ExtendedDescription = f.ExtendedDescription } }));
                }
            }
            return items.Count == 0 ? NoMatch() : Ok(items);
        }

        public static string Describe(FilterGroup group)
        {
            if (group == null) return "none";
            var parts = new List<string>();
            if (group.filters != null)
                parts.AddRange(group.filters.Select(f => f.propertyValue.id + (f.hasValue ? "=" : "!=") + f.propertyValue.value));
            if (group.filterGroups != null)
                parts.AddRange(group.filterGroups.Select(Describe));
            return "(" + string.Join(group.logicalOperatorSpecified && group.logicalOperator == LogicalOperator.Or ? " or " : " and ", parts) + ")";
        }

        private bool Matches(Field f, BaseSearchSpecification spec)
        {
            var text = spec.FilterString ?? "";
            if (text.Length > 0 && f.Identity.Mnemonic.IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0
                && f.Identity.Definition.IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0)
            {
                return false;
            }
            if (spec.ContentFilter != null)
            {
                bool realtime = IsRealTime(f.Identity);
                if (spec.ContentFilter.Contains(ContentFilter.HasRealtime) && !realtime) return false;
                if (spec.ContentFilter.Contains(ContentFilter.NoRealtime) && realtime) return false;
            }
            return Matches(f.Identity, spec.PropertyFilter);
        }

        /// <summary>
        /// A group joins its filters and subgroups with its operator (And when none is given); an
        /// empty group matches. hasValue true asks for the property to equal the value, false for
        /// it not to.
        /// </summary>
        private static bool Matches(FieldIdentity id, FilterGroup group)
        {
            if (group == null) return true;
            var results = new List<bool>();
            if (group.filters != null)
                results.AddRange(group.filters.Select(pf => string.Equals(Property(id, pf.propertyValue.id), pf.propertyValue.value, StringComparison.OrdinalIgnoreCase) == pf.hasValue));
            if (group.filterGroups != null)
                results.AddRange(group.filterGroups.Select(g => Matches(id, g)));
            if (results.Count == 0) return true;
            return group.logicalOperatorSpecified && group.logicalOperator == LogicalOperator.Or ? results.Any(r => r) : results.All(r => r);
        }

        private static string Property(FieldIdentity id, string name)
        {
            var p = id.properties.FirstOrDefault(x => string.Equals(x.id, name, StringComparison.OrdinalIgnoreCase));
            return p == null ? null : p.value;
        }

        private static bool IsRealTime(FieldIdentity id)
        {
            return string.Equals(Property(id, "tseapirt"), "true", StringComparison.OrdinalIgnoreCase)
                || string.Equals(Property(id, "tsapirt"), "true", StringComparison.OrdinalIgnoreCase)
                || (string.Equals(Property(id, "fieldapifield"), "true", StringComparison.OrdinalIgnoreCase) && Property(id, "fcat") == "10");
        }

        private bool IsUnder(string categoryId, string ancestorId)
        {
            for (var c = _categories.FirstOrDefault(x => x.Id == categoryId); c != null; c = _categories.FirstOrDefault(x => x.Id == c.ParentId))
            {
                if (c.Id == ancestorId) return true;
            }
            return false;
        }

        private CategoryResponseInfo[] CategoryPath(string categoryId)
        {
            var path = new List<CategoryResponseInfo>();
            for (var c = _categories.FirstOrDefault(x => x.Id == categoryId); c != null; c = _categories.FirstOrDefault(x => x.Id == c.ParentId))
            {
                path.Insert(0, new CategoryResponseInfo { Id = c.Id, Definition = c.Definition });
            }
            return path.ToArray();
        }

        private static FieldIdentity Identity(Field f, bool withProperties)
        {
            return new FieldIdentity { Id = f.Identity.Id, Mnemonic = f.Identity.Mnemonic, Definition = f.Identity.Definition, properties = withProperties ? f.Identity.properties : null };
        }

        private static ResponseItem Item(object o) { return new ResponseItem { Item = o }; }

        private static FieldsServiceDesktopResponse Ok(List<ResponseItem> items)
        {
            return new FieldsServiceDesktopResponse { Status = new ResponseStatus(), ResponseItems = items.ToArray() };
        }

        private static FieldsServiceDesktopResponse NoMatch()
        {
            return new FieldsServiceDesktopResponse { Status = new ResponseStatus { IsError = true, Severity = ErrorSeverity.Warning, Description = "No matches found" } };
        }
    }
}
