/*
 * Shows the selected fields as a one-column details ListView and keeps its items in step with an
 * ISelectedFieldsModel. Initialize stores the image list and the owning FieldSelectionControl, and
 * builds a drag-drop manager whose reorder tracker reads the current model through a delegate.
 * Setting Model rebuilds the items from the model's fields, while Add, RemoveSelected and
 * RemoveAll change the items first and then the model. Hover and mouse-move handlers rebuild an
 * item's tooltip when the pointer reaches a different item, or moves between an item's label and
 * icon.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using WizardControls;
using Talrotro.Util.Api.DataTypes;
using Talrotro.OfficeTools.DataModel;

namespace Talrotro.OfficeTools.TSFieldsSearchTool
{
	/// <summary>
	/// A <see cref="ListView"/> that presents the user with the list of selected
	/// fields, with drag-and-drop sorting ability.
	/// </summary>
	public class SelectedFieldsTreeControl : UserControl, ISelectedFieldsController
	{
		#region Private components

		/// <summary>
		/// Held so that AddItem can put the image list back on the ListView after it was removed
		/// because the owner asked for zero type icons.
		/// </summary>
		private ImageList typesImageList;
		private System.Windows.Forms.ListView treeControl;

	    private System.Windows.Forms.Label selectedFieldsLabel;
	    private System.Windows.Forms.ColumnHeader columnHeader1;

	    /// <summary>
	    /// Null until Initialize runs; AddItem reads NumberOfFieldTypesShown and
	    /// FieldsSearchToolMode from it for every item.
	    /// </summary>
	    private FieldSelectionControl ownerView;
	    private DragDropManager _dragDropManager;
	    private ISelectedFieldsModel model;

	    /// <summary>
	    /// Required designer variable.
	    /// </summary>
	    private System.ComponentModel.Container components = null;
        /// <summary>
        /// The item and the part of it that the current tooltip was built for;
        /// treeControl_MouseMove compares against these to avoid rebuilding the same tooltip.
        /// </summary>
        private System.Windows.Forms.ListViewItem currentHoverItem;
        private System.Windows.Forms.ItemBoundsPortion currentHoverPortion;
        #endregion Private components

        #region Constructors

        /// <summary>
        /// Builds only the designer layout; Initialize must run before any field is added, because
        /// AddItem reads ownerView and the drag-drop manager.
        /// </summary>
        public SelectedFieldsTreeControl()
		{
			// From visual designer
			InitializeComponent();
		}

		#endregion Constructors

		#region ISelectedFieldsController Members

	    /// <summary>
	    /// The anonymous delegate reads the model field each time it is called, so the reorder
	    /// tracker sees any model assigned later, even though model may still be null at this
	    /// point.
	    /// </summary>
	    public void Initialize(ImageList typesImageList, FieldSelectionControl ownerView)
	    {
            this.typesImageList = typesImageList;
            this.ownerView = ownerView;
	        treeControl.SmallImageList = this.typesImageList;

            ReorderTracker.GetModelDelegate modelDelegate = delegate { return model; };
            _dragDropManager = new DragDropManager(
                new PrivateReorderTracker(new ListViewDropTarget(treeControl), modelDelegate, ownerView));
        }

        public System.Windows.Forms.Label Label
		{
			get { return selectedFieldsLabel; }
		}

		public System.Windows.Forms.Control Control
		{
			get { return this; }
		}

		public System.Windows.Forms.Control DropTarget
		{
			get { return treeControl; }
		}

		public ISelectedFieldsModel Model
		{
			get { return model; }

			// The items are rebuilt before the new model is stored, and AddItem never calls
			// model.Add, so the model is only displayed here, not changed.
			set
			{
				ClearItems();

				IField[] fields = value.Fields;
				for (int index = 0; index < fields.Length; ++index)
				{
					AddItem(fields[index]);
				}
				model = value;
			}
		}

	    /// <summary>
	    /// There is no duplicate check here; FieldSelectionControl.AddSelectedFieldNode skips
	    /// fields already in its list before calling this.
	    /// </summary>
	    public void Add(IField field)
		{
			AddItem(field);
			model.Add(field);
		}

		public void RemoveSelected()
		{
			// The fields come back in selection order, and that same array is passed to
			// model.Remove.
			IField[] removedFields = RemoveItems(treeControl.SelectedItems);
			model.Remove(removedFields);
		}

		public void RemoveAll()
		{
			ClearItems();
			model.Remove(model.Fields);
		}

		#endregion ISelectedFieldsController Members

		#region Private methods

		/// <summary>
		/// Only one ImageKey survives per item: each matching flag overwrites the key while the
		/// counter is below the limit. With a limit of 1, a real-time bulk field keeps "Realtime";
		/// with 2, it ends as "Dataset". A limit of 0 removes the image list from the whole
		/// ListView.
		/// </summary>
		private void AddItem(IField field)
		{
			int imageTypeCounter = 0;

			ListViewItem item = new ListViewItem();
            item.Tag = field;
            item.Text = field.Description;
			
			item.Name = field.Mnemonic;
			int numberReqTypesShown = this.ownerView.NumberOfFieldTypesShown;
			bool tsToolMode = this.ownerView.FieldsSearchToolMode;

            // Hide any images in the node
			if (numberReqTypesShown == 0)
			{
				if (treeControl.SmallImageList != null)
				{
					treeControl.SmallImageList = null;
				}
			}
			else
			{
				if (treeControl.SmallImageList == null)
				{
					treeControl.SmallImageList = typesImageList;
				}

				if (field.IsRealTime)
				{
					if (imageTypeCounter < numberReqTypesShown)
					{
						item.ImageKey = "Realtime";
						imageTypeCounter++;
					}
				}
				if (field.IsBulkData)
				{
					if (imageTypeCounter < numberReqTypesShown)
					{
						item.ImageKey = "Dataset";
						imageTypeCounter++;
					}
				}
				// Historical icons appear only in field-search-tool mode, and
				// "Realtime_Historical" is a key present only in the field-search image list.
				if (field.IsHistorical && tsToolMode)
				{
					if (imageTypeCounter < numberReqTypesShown)
					{
						if (!field.IsRealTime)
						{
							item.ImageKey = "Historical";
						}
						else
						{
							item.ImageKey = "Realtime_Historical";
						}
						imageTypeCounter++;
					}
				}
				// if there aren't any images add a blank space
				if (imageTypeCounter == 0 && imageTypeCounter < numberReqTypesShown)
				{
					item.ImageKey = "Blank";
				}
			}

			treeControl.Items.Add(item);
            // The width is read after the item is in the ListView. The manager's longest length
            // only ever grows, so removing the widest item does not shrink it.
            int width=item.GetBounds(ItemBoundsPortion.ItemOnly).Width;
            if (_dragDropManager.LongestNodeLength < width)
                _dragDropManager.LongestNodeLength = width;
        }

		private void ClearItems()
		{
			treeControl.Items.Clear();
            treeControl.SelectedItems.Clear();
		}

		/// <summary>
		/// Remove the items that correspond to the selected tree nodes.
		/// </summary>
		private IField[] RemoveItems(ListView.SelectedListViewItemCollection selectedItemsCollection)
		{
			// The selection is copied into a list first, because removing an item also takes it
			// out of the live SelectedItems collection.
			int selectedCount = selectedItemsCollection.Count;
			IField[] removedFields = new IField[selectedCount];

			// Build a new list that holds selected nodes, because otherwise when we remove them
			// from their parents we lose our place in the loop through the selected nodes.
			List<ListViewItem> selectedItems = new List<ListViewItem>(selectedCount);
			for (int index = 0; index < selectedCount; ++index)
			{
				selectedItems.Add(selectedItemsCollection[index]);
			}

			for (int index = 0; index < selectedItems.Count; ++index)
			{
				ListViewItem nextNode = selectedItems[index];
				removedFields[index] = (IField)nextNode.Tag;
				nextNode.Remove();
			}
            
			return removedFields;
        }
        #endregion Private methods

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion Dispose
        /// <summary>
        /// Over the label the tooltip reads "Description [Mnemonic]". Over the icon it joins the
        /// flag tags, so a real-time historical field gives "[Real-Time][Historical]", whatever the
        /// tool mode. Anywhere else the tooltip is empty and the portion becomes Entire.
        /// </summary>
        private void SetToolTip(ListViewItem item, Point point)
        {
            string tooltipText = "";

            if (item.GetBounds(ItemBoundsPortion.Label).Contains(point))
            {
                tooltipText = item.Text + " [" + item.Name + "]";
                currentHoverPortion = ItemBoundsPortion.Label;
            }
            else if (item.GetBounds(ItemBoundsPortion.Icon).Contains(point))
            {
                tooltipText = string.Empty;
                IField field = (IField)item.Tag;
                if (field.IsRealTime)
                {
                    tooltipText += "[Real-Time]";
                }
                if (field.IsBulkData)
                {
                    tooltipText += "[Data Set]";
                }
                if (field.IsHistorical)
                {
                    tooltipText += "[Historical]";
                }
                if (field.IsStatic)
                {
                    tooltipText += "[Static]";
                }
                currentHoverPortion = ItemBoundsPortion.Icon;
            }
            else
            {
                currentHoverPortion = ItemBoundsPortion.Entire;
            }

            item.ToolTipText = tooltipText;

            Console.WriteLine(tooltipText);
        }

        #region Designer-generated
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectedFieldsTreeControl));
	        this.treeControl = new ListView();
	        this.columnHeader1 = new ColumnHeader();
	        this.selectedFieldsLabel = new System.Windows.Forms.Label();
	        this.SuspendLayout();
			// 
			// treeControl
			// 
			this.treeControl.AllowDrop = true;
			resources.ApplyResources(this.treeControl, "treeControl");
			this.treeControl.Columns.AddRange(new ColumnHeader[] {
			this.columnHeader1});
			this.treeControl.FullRowSelect = true;
			this.treeControl.HeaderStyle = ColumnHeaderStyle.None;
			this.treeControl.HideSelection = false;
			this.treeControl.Name = "treeControl";
			this.treeControl.ShowItemToolTips = true;
			this.treeControl.UseCompatibleStateImageBehavior = false;
	        this.treeControl.View = View.Details;
	        this.treeControl.ItemMouseHover += treeControl_ItemMouseHover;
	        this.treeControl.MouseMove += treeControl_MouseMove;
	        // 
	        // columnHeader1
	        // 
	        resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// selectedFieldsLabel
			// 
			resources.ApplyResources(this.selectedFieldsLabel, "selectedFieldsLabel");
			this.selectedFieldsLabel.Name = "selectedFieldsLabel";
			// 
			// SelectedFieldsTreeControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.selectedFieldsLabel);
			this.Controls.Add(this.treeControl);
			this.Name = "SelectedFieldsTreeControl";
			this.ResumeLayout(false);
		}

        private void treeControl_ItemMouseHover(object sender, ListViewItemMouseHoverEventArgs e)
        {
            // ItemMouseHover does not supply a location, so the screen cursor position is
            // converted into ListView client coordinates.
            var point = Control.MousePosition;
            point = treeControl.PointToClient(point);

            var item = e.Item;

            currentHoverItem = item;

            SetToolTip(item, point);
        }

        private void treeControl_MouseMove(object sender, MouseEventArgs e)
        {
            var point = e.Location;

            ListViewItem item = treeControl.GetItemAt(point.X, point.Y);

            if(item!=null)
            {
                // The tooltip is rebuilt only for a new item, or when the pointer enters the label
                // or icon of the same item from a different part.
                if (item != currentHoverItem || 
                    (item.GetBounds(ItemBoundsPortion.Label).Contains(point) && currentHoverPortion != ItemBoundsPortion.Label) ||
                    (item.GetBounds(ItemBoundsPortion.Icon).Contains(point) && currentHoverPortion != ItemBoundsPortion.Icon))
            SetToolTip(item, point);

            }
            

        }

        #endregion Designer generated

        /// <summary>
        /// Custom Reorder Tracker.
        /// </summary>
        private class PrivateReorderTracker : ReorderTracker
		{
			private readonly FieldSelectionControl ownerView;

			public PrivateReorderTracker(IReorderDropTarget underlying, ReorderTracker.GetModelDelegate getModel, FieldSelectionControl ownerView)
				: base(underlying, getModel)
			{
				this.ownerView = ownerView;
			}

			/// <summary>
			/// After the base move, the owner's UpdateState copies the reordered fields into any
			/// charts model and raises StateUpdate.
			/// </summary>
			public override void MoveItem(int sourceIndex, int targetIndex)
			{
				base.MoveItem(sourceIndex, targetIndex);
				ownerView.UpdateState();
			}
		}
	}
}
