/*
 * A dialog that files the model's selected template under a folder of the favorites tree, and
 * creates and deletes favorites folders. LinkWithModel must run before the dialog is shown,
 * because the view and every handler read _model. The tree holds one top node whose subfolders
 * mirror the stored folders. FavoritesModel maps each node back to data by matching node text
 * along its parent chain. OK is the dialog's accept button, so its handler adds the template and
 * then the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Talrotro.OfficeTools.DataModel;
using Talrotro.OfficeTools.DocumentTemplateTool;
using Talrotro.OfficeTools.DocumentTemplateTool.Properties;
using Talrotro.Util;

namespace Talrotro.OfficeTools.DocumentTemplateTool.Controller
{
    public partial class FavoriteDocTemplates : Form
    {
        DocTemplateModel _model;
        public FavoriteDocTemplates()
        {
            InitializeComponent();

            // Stays off until _favoritesTree_AfterSelect sees a node below the top one.
            _deleteButton.Enabled = false;
            SystemImageList.SetTVImageList(_favoritesTree.Handle);

            ControlsAdjuster.AdjustFontForResolution(this);
        }

        public void LinkWithModel(DocTemplateModel model)
        {
            _model = model;
            Model2View();
        }

        private void Model2View()
        {
            _templateLabelTextBox.Text = _model.SelectedTemplate.title;
            // A throwaway root holds a single folder named by Resources.Favorites, whose children
            // are the stored top-level folders. HideFile keeps templates out of the tree, so
            // Nodes[0] is that one top node.
            var root = new T_Folder();
            var favorites = new T_Folder { name = Resources.Favorites, Folder = _model.Favorites.Favorites.Folder == null ? null: _model.Favorites.Favorites.Folder.Folder };
            root.Folder = new[] { favorites };
            FolderTreeHelper.Model2View(root, null, _favoritesTree, OptShowFile.HideFile, OptIdentify.ByName);
            _favoritesTree.Nodes[0].Expand();
        }

        private void button2_Click(object sender, EventArgs e)
        {
        }

        private void button3_Click(object sender, EventArgs e)
        {
            var dialog = new NewFolder();
            // With nothing selected, the new folder goes under the top node.
            if (_favoritesTree.SelectedNode == null)
            {
                _favoritesTree.SelectedNode = _favoritesTree.Nodes[0];
            }
            var favTreeNode = _favoritesTree.SelectedNode;
            dialog.SetParentPath(favTreeNode.FullPath);
            if (dialog.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.FolderName))
            {
                _model.Favorites.AddFolder(favTreeNode, dialog.FolderName);
                // AddFolder skips a name that is already present, compared case-insensitively, so
                // the existing node is selected instead. Example: adding "reports" beside
                // "Reports" just selects "Reports".
                foreach (TreeNode node in favTreeNode.Nodes)
                {
                    if (node.Text.Equals(dialog.FolderName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _favoritesTree.SelectedNode = node;
                        return;
                    }
                }
                var newNode = _favoritesTree.SelectedNode.Nodes.Add(dialog.FolderName);
                newNode.ImageIndex = newNode.SelectedImageIndex = WindowsIcons.FolderIconClosedIndex;
                _favoritesTree.SelectedNode = newNode;
            }
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // In case no selectedNode
            if (_favoritesTree.SelectedNode == null)
            {
                _favoritesTree.SelectedNode = _favoritesTree.Nodes[0];
            }
            // The typed label is trimmed and filed under the folder that the selected node
            // resolves to.
            _model.Favorites.AddTemplate(_favoritesTree.SelectedNode, _model.SelectedTemplate.name, _templateLabelTextBox.Text.Trim(), _model.SelectedTemplate.arrayIndex);
        }

        private void _deleteButton_Click(object sender, EventArgs e)
        {
            DeleteFavoritesItem(_favoritesTree, _model, Resources.FormatMsgPromptToDeleteFolder);
        }

        public static void DeleteFavoritesItem(TreeView favoritesTree, DocTemplateModel model)
        {
            DeleteFavoritesItem(favoritesTree, model, null);
        }

        public static void DeleteFavoritesItem(TreeView favoritesTree, DocTemplateModel model, string formatPrompt)
        {
            var treeNode = favoritesTree.SelectedNode;
            if(treeNode == null)
            {
                return;
            }
            if (formatPrompt == null)
            {
                // Without a given prompt, a node with children gets the folder wording and a leaf
                // gets the file wording.
                formatPrompt = treeNode.Nodes.Count > 0 ? Resources.FormatMsgPromptToDeleteFolder : Resources.FormatMsgPromptToDeleteFile;
            }
            // Only Yes deletes; No and Cancel leave both the tree and the model untouched. The
            // model entry goes first, and DeleteTemplate saves at once.
            if(MessageBox.Show(
                String.Format(formatPrompt ,treeNode.Text),
                Resources.Favorites,
                MessageBoxButtons.YesNoCancel) != DialogResult.Yes)
            {
                return;
            }
            model.Favorites.DeleteTemplate(favoritesTree.SelectedNode);
            favoritesTree.Nodes.Remove(treeNode);
        }

        private void _favoritesTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The top node has no parent, so it can never be deleted.
            _deleteButton.Enabled = (_favoritesTree.SelectedNode.Parent != null);
        }
    }
}
