/*
 * Holds the favorites tree of folders and templates, read from and written to the store under
 * _persistentDataKey by TemplateFavoritesWebServiceSerializer. Load must come first, since every
 * other member reads _favorites. Edits arrive as TreeNode objects and are resolved to T_Folder
 * data by matching node text up the parent chain. Adds only mark the model dirty; DeleteTemplate
 * saves straight away; Save writes only when something is dirty. Changed is raised only by a
 * successful AddTemplate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DocumentTemplateTool.Properties;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Model
{
    public class FavoritesModel
    {
        public delegate void ChangedDelegate();

        private bool IsUnitTesting = false;

        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event ChangedDelegate Changed = delegate { };
        private bool _isDirty;
        protected string _persistentDataKey;

        private T_TemplateFavorites _favorites;

        public FavoritesModel(string persistentDataKey)
        {
            _persistentDataKey = persistentDataKey;
        }

        private static T_TemplateFavorites CreateT_TemplateFavorites()
        {
            return new T_TemplateFavorites
            {
                Folder = new T_Folder()
            };
        }

        public T_TemplateFavorites Favorites
        {
            get { return _favorites; }
        }

        /// <summary>
        /// Any read failure or null result falls back to an empty favorites object with a root
        /// folder, so Favorites is non-null after Load.
        /// </summary>
        public void Load()
        {
            if (IsUnitTesting)
            {
                _favorites = null;
            }
            else
            {
                try
                {
                    _favorites = TemplateFavoritesWebServiceSerializer.DeserilializeTemplateFavorites(_persistentDataKey);
                }
                catch (Exception)
                {
                    _favorites = null;
                }
            }

            if (_favorites == null)
            {
                _favorites = CreateT_TemplateFavorites();
            }
        }

        /// <summary>
        /// Save to persistent data if it is dirty.
        /// </summary>
        public void Save()
        {
            if (_isDirty)
            {
                try
                {
                    TemplateFavoritesWebServiceSerializer.SerializedTemplateFavorites(_persistentDataKey, _favorites);
                }
                catch (Exception e)
                {
                    // The error is shown and the method returns before clearing _isDirty, so a
                    // later Save tries again.
                    MessageBox.Show(
                        string.Format(Resources.FormatErrMsgFailedToSaveFav, e.Message),
                        Resources.TemplateToolTitle);
                    return;
                }
            }
            _isDirty = false;
        }

        public void AddFolder(TreeNode selectedNode, string name)
        {
            // Resolves to the selected folder, to the folder holding a selected template, or to
            // the root when nothing matches.
            var parentFolder = FindFolder(selectedNode);
            if (parentFolder.Folder == null)
            {
                parentFolder.Folder = new T_Folder[0];
            }
            foreach (var folder in parentFolder.Folder)
            {
                if (folder.name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
            }
            // The arrays are replaced, never resized in place; only a real addition sets _isDirty.
            var folders = new List<T_Folder>(parentFolder.Folder);
            var newFolder = new T_Folder { name = name };
            folders.Add(newFolder);
            parentFolder.Folder = folders.ToArray();
            _isDirty = true;
            return;
        }

        public void AddTemplate(TreeNode selectedNode, string name, string label, int arrayIndex)
        {
            var parentFolder = FindFolder(selectedNode);
            if (parentFolder.Template == null)
            {
                parentFolder.Template = new T_Template[0];
            }
            // Duplicates are judged by template name, case-insensitively, not by favorites label;
            // a duplicate changes nothing and raises no Changed.
            foreach (var template in parentFolder.Template)
            {
                if (template.name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
            }
            var templates = new List<T_Template>(parentFolder.Template);
            var newItem = new T_Template { name = name, favLabel = label };
            templates.Add(newItem);
            parentFolder.Template = templates.ToArray();
            _isDirty = true;
            Changed();
            return;
        }

        public void DeleteTemplate(TreeNode selectedNode)
        {
            T_Folder folderToDelete;
            T_Template templateToDelete;
            var parent = FindFolder(selectedNode, out folderToDelete, out templateToDelete);
            // A node that did not match a template is treated as a folder; if the folder was not
            // found, List.Remove of null removes nothing.
            if (templateToDelete == null)
            {
                if (parent != null)
                {
                    var temp = new List<T_Folder>(parent.Folder);
                    temp.Remove(folderToDelete);
                    parent.Folder = temp.ToArray();
                    _isDirty = true;
                }
            }
            else
            {
                var templates = new List<T_Template>(parent.Template);
                templates.Remove(templateToDelete);
                parent.Template = templates.ToArray();
                _isDirty = true;
            }
            // Saves even when nothing was removed; Save writes only if _isDirty is set.
            Save();
        }

        private T_Folder FindFolder(TreeNode selectedNode)
        {
            T_Folder targetFolder;
            T_Template matchedTemplate;
            var parent = FindFolder(selectedNode, out targetFolder, out matchedTemplate);
            // A template node files new items into the folder that holds it.
            if (matchedTemplate != null)
            {
                targetFolder = parent;
            }
            // When nothing matched, for example the dialog's top node, whose text names no stored
            // folder, items go into the root.
            if (targetFolder == null)
            {
                targetFolder = _favorites.Folder;
            }
            return targetFolder;
        }

        private T_Folder FindFolder(TreeNode node, out T_Folder leafFolder, out T_Template leafTemplate)
        {
            // Node text is compared exactly and case-sensitively, unlike the checks for duplicate
            // names when adding.
            Predicate<T_Folder> isSameFolder = (folder => folder.name == node.Text);
            Predicate<T_Template> isSameTemplate = (template => template.favLabel == node.Text);
            leafFolder = null;
            leafTemplate = null;
            T_Folder parent = null;
            // Recursion resolves the parent node's folder first; an unresolved parent falls back
            // to the root. Example, Favorites\Reports\Q1: Favorites matches nothing, Reports is
            // found in the root, and Q1 is looked up inside Reports.
            if (node.Parent != null)
            {
                FindFolder(node.Parent, out parent, out leafTemplate);
            }

            if (parent == null)
            {
                parent = _favorites.Folder;
            }
            // First see if this node is a folder.  Otherwise, see if it is a template.
            if (parent != null && parent.Folder != null)
            {
                leafFolder = Array.Find(parent.Folder, isSameFolder);
            }
            if (leafFolder == null)
            {
                if (parent != null && parent.Template != null)
                {
                    leafTemplate = Array.Find(parent.Template, isSameTemplate);
                }
            }
            return parent;
        }

        /// <summary>
        /// Walks a backslash-separated path from the root. Each segment is matched against folder
        /// names, and the last one, if it is not a folder, is matched against template labels.
        /// Example "Reports\Q1", where Q1 is a template in Reports: this returns Reports, with
        /// leafFolder Reports and leafTemplate Q1.
        /// </summary>
        private T_Folder FindFolder(string path, out T_Folder leafFolder, out T_Template leafTemplate)
        {
            T_Folder parent = null;
            leafTemplate = null;
            leafFolder = _favorites.Folder;
            // A missing root is created and stored, and the method returns a null parent.
            if (leafFolder == null)
            {
                leafFolder = new T_Folder();
                _favorites.Folder = leafFolder;
            }
            else
            {
                leafFolder.Folder = leafFolder.Folder == null ? new T_Folder[0] : leafFolder.Folder;
                var items = leafFolder.Folder;
                var templates = leafFolder.Template;
                var parentFolder = leafFolder;
                var fields = path.Split('\\');
                var i = 0;
                foreach (var field in fields)
                {
                    var found = false;
                    if (null != items)
                    {
                        foreach (var folder in items)
                        {
                            if (folder.name == field)
                            {
                                leafFolder = folder;
                                items = folder.Folder;
                                templates = folder.Template;
                                parent = parentFolder;
                                parentFolder = folder;
                                found = true;
                                break;
                            }
                        }
                    }
                    i++;
                    // Only the final segment may name a template; a folder match there ends the
                    // walk.
                    if (i == fields.Length)
                    {
                        if (found) break;
                        if (null != templates)
                        {
                            foreach (var template in templates)
                            {
                                if (template.favLabel == field)
                                {
                                    leafTemplate = template;
                                    parent = parentFolder;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return parent;
        }
    }
}
