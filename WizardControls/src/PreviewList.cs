/*
 * Draws each bound row as a title, an annotation line and a wrapped description, reading each text
 * from the row through the member named in the matching Display*Member property. OnMeasureItem
 * sizes every item from the same texts that OnDrawItem then paints into that height. A timer, the
 * mouse wheel and the TopIndex setter each call CheckTopIndex, which raises TopIndexChanged only
 * when the top index differs from the last one it saw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WizardControls
{
	/// <summary>
	/// A list whose items show a bold title, a grey annotation and a wrapped description, read from
	/// the bound rows through the Display*Member names. TopIndexChanged is raised when the first
	/// item in view changes (the list is polled, which works where scroll messages do not).
	/// </summary>
	public class PreviewList : ListBox
	{
		private const int ItemPadding = 3;
		/// <summary>
		/// Caps the measured description height at three font lines; a longer text is cut with an
		/// ellipsis when drawn.
		/// </summary>
		private const int MaxDescriptionLines = 3;

		public event EventHandler TopIndexChanged;

		private readonly Timer _topIndexPoll = new Timer { Interval = 150 };
		/// <summary>
		/// Starts at -1 so the first check on a non-empty list raises TopIndexChanged.
		/// </summary>
		private int _lastTopIndex = -1;

		public PreviewList()
		{
			DrawMode = DrawMode.OwnerDrawVariable;
			IntegralHeight = false;
			_topIndexPoll.Tick += delegate { CheckTopIndex(); };
		}

		public string DisplayTitleMember { get; set; }

		public string DisplayAnnotationMember { get; set; }

		public string DisplayDescriptionMember { get; set; }

		public new int TopIndex
		{
			get { return base.TopIndex; }
			set
			{
				base.TopIndex = value;
				CheckTopIndex();
			}
		}

		/// <summary>
		/// The last item at least partly in view.
		/// </summary>
		public int BottomIndex
		{
			get
			{
				int index = base.TopIndex;
				int y = 0;
				// Walks down from the top item while the current item ends above the bottom edge.
				// Example: items 40 high in a client area 100 high give y of 0, 40 and 80, then
				// stop at index 2, which is cut off. With no items, the top index is returned
				// unchanged.
				while (index < Items.Count - 1 && y + GetItemHeight(index) < ClientSize.Height)
				{
					y += GetItemHeight(index);
					index++;
				}
				return index;
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// The poll runs only while the list is visible.
			_topIndexPoll.Enabled = Visible;
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			CheckTopIndex();
		}

		private void CheckTopIndex()
		{
			// An empty list is skipped without resetting _lastTopIndex.
			if (Items.Count == 0 || base.TopIndex == _lastTopIndex)
			{
				return;
			}
			_lastTopIndex = base.TopIndex;
			if (TopIndexChanged != null)
			{
				TopIndexChanged(this, EventArgs.Empty);
			}
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			base.OnMeasureItem(e);
			if (e.Index < 0 || e.Index >= Items.Count)
			{
				return;
			}
			// The description is wrapped to the width inside the padding, but never narrower than
			// 50 pixels.
			int width = Math.Max(ClientSize.Width - 2 * ItemPadding, 50);
			int lineHeight = Font.Height;
			int description = 0;
			string text = Member(Items[e.Index], DisplayDescriptionMember);
			if (text.Length > 0)
			{
				description = Math.Min(e.Graphics.MeasureString(text, Font, width).ToSize().Height, lineHeight * MaxDescriptionLines);
			}
			// Title and annotation take one line each. Example: a 15-pixel font and a description
			// wrapping to 4 lines (60) give 30 + 45 + 6 = 81. The 255 cap matches the largest
			// height a ListBox item may have.
			e.ItemHeight = Math.Min(255, 2 * lineHeight + description + 2 * ItemPadding);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// The background is drawn before the index check, so even an out-of-range index clears
			// its area.
			e.DrawBackground();
			if (e.Index < 0 || e.Index >= Items.Count)
			{
				return;
			}
			object item = Items[e.Index];
			bool selected = (e.State & DrawItemState.Selected) != 0;
			Color fore = selected ? SystemColors.HighlightText : ForeColor;
			Color grey = selected ? SystemColors.HighlightText : SystemColors.GrayText;
			Rectangle r = Rectangle.Inflate(e.Bounds, -ItemPadding, -ItemPadding);
			int lineHeight = Font.Height;
			using (Font bold = new Font(Font, FontStyle.Bold))
			{
				TextRenderer.DrawText(e.Graphics, Member(item, DisplayTitleMember), bold, new Rectangle(r.X, r.Y, r.Width, lineHeight), fore, TextFormatFlags.EndEllipsis);
			}
			TextRenderer.DrawText(e.Graphics, Member(item, DisplayAnnotationMember), Font, new Rectangle(r.X, r.Y + lineHeight, r.Width, lineHeight), grey, TextFormatFlags.EndEllipsis);
			TextRenderer.DrawText(e.Graphics, Member(item, DisplayDescriptionMember), Font, new Rectangle(r.X, r.Y + 2 * lineHeight, r.Width, r.Height - 2 * lineHeight), fore, TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
			e.DrawFocusRectangle();
		}

		private string Member(object item, string member)
		{
			if (string.IsNullOrEmpty(member))
			{
				return string.Empty;
			}
			// An unset member name yields an empty string, and a null property value also becomes
			// empty through Convert.ToString.
			return Convert.ToString(FilterItemOnProperty(item, member));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_topIndexPoll.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
