/*
 * Builds WinForms tree nodes from a nested folder and template model and can drop top-level nodes
 * that ended up empty. Model2View fills a detached root node through the recursive PopulateTree
 * and then moves that root's children into the target tree. Each level adds its child folders
 * first, each with its own subtree. When file display is requested, it then adds that folder's
 * templates, sorted by label. A template node's Name holds either its array index or its file
 * name, depending on the identification option.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DocumentTemplateTool.Controller;

namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    /// <summary>
    /// Helper that populates tree views from the folder and template model
    /// </summary>

    class FolderTreeHelper
    {
        #region Methods

        /// <summary>
        /// Populate a tree from the model
        /// </summary>
        /// <param name="parentFolder"></param>
        /// <param name="selectedFolders"></param>
        /// <param name="tree"></param>
        public static void Model2View(T_Folder parentFolder, SortedList selectedFolders, TreeView tree, OptShowFile showFile, OptIdentify id)
        {
            // The whole model is walked into this detached root first, so the visible tree is
            // cleared only after the new nodes have been built.
            TreeNode root = new TreeNode();

            PopulateTree(parentFolder, selectedFolders, root, showFile, id);
            tree.Nodes.Clear();

            foreach (TreeNode n in root.Nodes)
                tree.Nodes.Add(n);
        }

        /// <summary>
        /// Removes only top-level nodes with no children, such as a root folder with no subfolders
        /// and no shown templates. Deeper empty folders stay. The loop runs backwards so that
        /// RemoveAt does not shift indexes that are still to be checked.
        /// </summary>
        public static void PruneTree(TreeView tree)
        {
            int c = tree.Nodes.Count;
            for (int i = c - 1; i >= 0; --i)
            {
                if (tree.Nodes[i].Nodes.Count == 0)
                {
                    tree.Nodes.RemoveAt(i);
                }
            }
        }


        /// <summary>
        /// Populate a tree from the model in recursion
        /// </summary>
        /// <param name="parentFolder"></param>
        /// <param name="selectedFolders"></param>
        /// <param name="parentNode"></param>
        private static void PopulateTree(T_Folder parentFolder, SortedList selectedFolders, TreeNode parentNode, OptShowFile showFile, OptIdentify id)
        {
            // Recursive calls pass showFile and id through unchanged, so every level of the tree
            // uses the same file and naming options.
            bool bShowFiles = (showFile == OptShowFile.ShowFile);

            if (parentFolder == null)
                return;

            TreeNode node;
            int imageIndex;

            // Add Folders as Nodes in this TreeView
            if (parentFolder.Folder != null)
            {
                foreach (T_Folder childFolder in parentFolder.Folder)
                {
                    node = new TreeNode(childFolder.name);
                    node.SelectedImageIndex = node.ImageIndex = imageIndex = WindowsIcons.FolderIconClosedIndex;
                    parentNode.Nodes.Add(node);
                    // Recursion goes depth-first, so a folder's subfolders and templates are all
                    // attached before its next sibling folder is processed.
                    PopulateTree(childFolder, null, node, showFile, id);
                }
            }

            // Only add Templates as Nodes in TreeView if we are ShowingFile
            if (bShowFiles && parentFolder.Template != null)
            {
                // Order templates by name
                SortedList<string, TreeNode> tmpNodes = new SortedList<string, TreeNode>();
                foreach (T_Template t in parentFolder.Template)
                {
                    TreeNode nodeT = new TreeNode(t.favLabel);

                    if (id == OptIdentify.ByIndex)
                    {
                        // In index mode a template whose arrayIndex is -1 gets no node at all, so
                        // it never appears in the tree.
                        if(t.arrayIndex == -1) continue;
                        nodeT.Name = t.arrayIndex.ToString();
                    }
                    else
                    {
                        nodeT.Name = t.name;
                    }

                    string ext = Path.GetExtension(t.name);
                    DbgTemplateType ind = 0;
                    try
                    {
                        // The extension without its dot selects the icon enum value, for example
                        // ".docx" gives "docx". An empty extension makes Substring throw, and an
                        // unknown name makes Enum.Parse throw. Both are caught, which leaves ind
                        // at 0 and picks Icons[0].
                        ind = (DbgTemplateType)Enum.Parse(typeof(DbgTemplateType), ext.ToLower().Substring(1));
                    }
                    catch (Exception) { }
                    nodeT.SelectedImageIndex = nodeT.ImageIndex = imageIndex = WindowsIcons.Icons[(int)ind];
                    try
                    {
                        // Nodes are keyed by their display text, so the SortedList orders them by
                        // label and holds one node per label.
                        tmpNodes.Add(nodeT.Text, nodeT);
                    }
                    catch (ArgumentException)
                    {
                        // ArgumentException occurs if node is a duplicate
                        // Ignore this exception 
                        if (!tmpNodes.ContainsKey(nodeT.Text))
                        {
                            // A duplicate label throws ArgumentException while the key is already
                            // present, so that node is dropped and the first template with the
                            // label is kept. Any other ArgumentException is rethrown.
                            throw;
                        }
                    }
                }
                if (tmpNodes.Count > 0)
                {
                    foreach (TreeNode nodeT in tmpNodes.Values)
                    {
                        parentNode.Nodes.Add(nodeT);
                    }
                }
            }

            return;
        }

        #endregion
    }
}
