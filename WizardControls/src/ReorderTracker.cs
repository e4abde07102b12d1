using System.Drawing;
using System.Windows.Forms;
using Talrotro.Util;

namespace WizardControls
{
	/// <summary>
	/// A list control whose items the user reorders by dragging.
	/// </summary>
	public interface IReorderDropTarget
	{
		Control Control { get; }

		/// <summary>
		/// Raised when the user starts dragging an item; the item is the list's own.
		/// </summary>
		event ItemDragEventHandler ItemDrag;

		int IndexOf(object item);

		/// <summary>
		/// The index (0 to the item count) before which a drop at this client point puts the
		/// item, and the y of the line that shows it.
		/// </summary>
		int InsertionIndexAt(Point clientPoint, out int lineY);

		void MoveItem(int sourceIndex, int targetIndex);
	}

	/// <summary>
	/// Moves an item in the view and in the model behind it.
	/// </summary>
	public class ReorderTracker
	{
		public delegate IReorderModel GetModelDelegate();

		private readonly GetModelDelegate _getModel;

		public ReorderTracker(IReorderDropTarget target, GetModelDelegate getModel)
		{
			Target = target;
			_getModel = getModel;
		}

		public IReorderDropTarget Target { get; private set; }

		/// <summary>
		/// targetIndex is where the item ends up.
		/// </summary>
		public virtual void MoveItem(int sourceIndex, int targetIndex)
		{
			Target.MoveItem(sourceIndex, targetIndex);
			_getModel().Move(sourceIndex, targetIndex);
		}
	}

	/// <summary>
	/// A ListView as a reorder target.
	/// </summary>
	public class ListViewDropTarget : IReorderDropTarget
	{
		private readonly ListView _listView;

		public ListViewDropTarget(ListView listView)
		{
			_listView = listView;
		}

		public Control Control
		{
			get { return _listView; }
		}

		public event ItemDragEventHandler ItemDrag
		{
			add { _listView.ItemDrag += value; }
			remove { _listView.ItemDrag -= value; }
		}

		public int IndexOf(object item)
		{
			return ((ListViewItem)item).Index;
		}

		public int InsertionIndexAt(Point clientPoint, out int lineY)
		{
			int count = _listView.Items.Count;
			for (int i = 0; i < count; i++)
			{
				Rectangle bounds = _listView.Items[i].Bounds;
				if (clientPoint.Y < bounds.Top + bounds.Height / 2)
				{
					lineY = bounds.Top;
					return i;
				}
			}
			lineY = count == 0 ? 0 : _listView.Items[count - 1].Bounds.Bottom;
			return count;
		}

		public void MoveItem(int sourceIndex, int targetIndex)
		{
			ListViewItem item = _listView.Items[sourceIndex];
			_listView.BeginUpdate();
			_listView.Items.RemoveAt(sourceIndex);
			_listView.Items.Insert(targetIndex, item);
			item.Selected = true;
			_listView.EndUpdate();
		}
	}

	/// <summary>
	/// Lets the user drag the items of a reorder target to a new place: starts the drag, shows the
	/// insertion line (LongestNodeLength wide) and, on the drop, has the tracker move the item.
	/// </summary>
	public class DragDropManager
	{
		private readonly ReorderTracker _tracker;
		private Rectangle _line = Rectangle.Empty;

		public DragDropManager(ReorderTracker tracker)
		{
			_tracker = tracker;
			Control control = tracker.Target.Control;
			control.AllowDrop = true;
			tracker.Target.ItemDrag += OnItemDrag;
			control.DragOver += OnDragOver;
			control.DragDrop += OnDragDrop;
			control.DragLeave += delegate { EraseLine(); };
		}

		public int LongestNodeLength { get; set; }

		private void OnItemDrag(object sender, ItemDragEventArgs e)
		{
			DragItem drag = new DragItem(_tracker.Target.IndexOf(e.Item));
			_tracker.Target.Control.DoDragDrop(drag, DragDropEffects.Move);
		}

		private void OnDragOver(object sender, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(typeof(DragItem)))
			{
				e.Effect = DragDropEffects.None;
				return;
			}
			e.Effect = DragDropEffects.Move;
			Control control = _tracker.Target.Control;
			int lineY;
			_tracker.Target.InsertionIndexAt(control.PointToClient(new Point(e.X, e.Y)), out lineY);
			Rectangle line = new Rectangle(0, lineY - 1, LongestNodeLength, 2);
			if (line != _line)
			{
				EraseLine();
				_line = line;
				using (Graphics g = control.CreateGraphics())
				{
					g.FillRectangle(SystemBrushes.HotTrack, _line);
				}
			}
		}

		private void OnDragDrop(object sender, DragEventArgs e)
		{
			EraseLine();
			DragItem drag = e.Data.GetData(typeof(DragItem)) as DragItem;
			if (drag == null)
			{
				return;
			}
			int lineY;
			int insertAt = _tracker.Target.InsertionIndexAt(_tracker.Target.Control.PointToClient(new Point(e.X, e.Y)), out lineY);
			// Taking the item out first shifts the later places up by one.
			int target = insertAt > drag.Index ? insertAt - 1 : insertAt;
			if (target != drag.Index)
			{
				_tracker.MoveItem(drag.Index, target);
			}
		}

		private void EraseLine()
		{
			if (_line != Rectangle.Empty)
			{
				_tracker.Target.Control.Invalidate(_line);
				_line = Rectangle.Empty;
			}
		}

		private sealed class DragItem
		{
			public DragItem(int index) { Index = index; }
			public int Index { get; private set; }
		}
	}
}
