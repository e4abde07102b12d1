/*
 * Shows the functions of the model's selected menu in a list view and keeps the list and the menu
 * in step. SetModel must run first: it subscribes to the model's sector-change and menu-reset
 * events, which both rebuild the list from SelectedMenu.MarketSectorMenuItems, and it creates the
 * drag-drop manager that AddItem needs. Additions come in through Add from the parent control.
 * Removals come from the Remove button, the Delete key and Remove All, and each one updates the
 * list view and then the menu.
 */
using System;
using System.Windows.Forms;
using Talrotro.OfficeTools.DataModel;
using WizardControls;
using System.Collections.Generic;
using System.Collections;

namespace Talrotro.OfficeTools.SmartTagDialog
{
    public partial class CurrentMenuControl : UserControl
    {
        private SmartTagModel _model;

        private WizardControls.DragDropManager _dragDropManager;

        public CurrentMenuControl()
        {
            InitializeComponent();
        }

        public void SetModel(SmartTagModel model) 
        {
            _model = model;
            _model.MarketSectorChanged += new EventHandler(_model_MarketSectorChanged);
            _model.MenuReset += new EventHandler(_model_MenuReset);
            // The delegate reads _model.SelectedMenu each time it is called, so the reorder
            // tracker follows whichever menu is selected after a sector change.
            _dragDropManager = new DragDropManager(new ReorderTracker(new ListViewDropTarget(_currentMenuTree),
                delegate() { return _model.SelectedMenu; }));  
        }

        void _model_MenuReset(object sender, EventArgs e)
        {
            GetBusinessModel();
        }

        void _model_MarketSectorChanged(object sender, EventArgs e)
        {
            GetBusinessModel();
        }

        private void GetBusinessModel() 
        {
            if (_model == null) { return; }

            if (_currentMenuTree.Items.Count > 0)
            {
                ClearItems();
            }

            string[] currentMenu = _model.SelectedMenu.MarketSectorMenuItems;
            foreach (string function in currentMenu)
            {
                AddItem(function);
            }
        }

        private void CurrentMenuControl_Load(object sender, EventArgs e)
        {
        }

        public void Add(string function) 
        {
            AddItem(function);
            _model.SelectedMenu.Add(function);
        }

        private void AddItem(string function) 
        {
            ListViewItem lvItem = new ListViewItem(function);
            _currentMenuTree.Items.Add(lvItem);
            // Records the widest item for the drag-drop manager. The value only grows here, so
            // removing or clearing the widest item leaves it unchanged.
            int itemWidth = lvItem.GetBounds(ItemBoundsPortion.ItemOnly).Width;
            if (_dragDropManager.LongestNodeLength < itemWidth)
            {
                _dragDropManager.LongestNodeLength = itemWidth;
            }
        }

        private void ClearItems()
        {
            _currentMenuTree.Items.Clear();
        }

        private void RemoveItems(ICollection items)
        {
            // The items are copied first because item.Remove shrinks the live SelectedItems
            // collection, and the loop would otherwise run over a collection that changes under
            // it.
            ArrayList arr = new ArrayList(items);
            List<string> removedFunctions = new List<string>();
            foreach (ListViewItem item in arr)
            {
                removedFunctions.Add(item.Text);
                item.Remove();
            }

            // The menu is updated once, with all removed texts in one array. With no selection the
            // array is empty.
            _model.SelectedMenu.Remove(removedFunctions.ToArray());
        }

        private void _currentMenuTree_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete) {
                RemoveItems(_currentMenuTree.SelectedItems);
            }
        }

        private void _removeButton_Click(object sender, EventArgs e)
        {
            RemoveItems(_currentMenuTree.SelectedItems);
        }

        private void _removeAllButton_Click(object sender, EventArgs e)
        {
            // Remove All clears the view directly and hands the menu its own full item list,
            // without going through RemoveItems.
            ClearItems();
            _model.SelectedMenu.Remove(_model.SelectedMenu.MarketSectorMenuItems);
        }
    }
}
