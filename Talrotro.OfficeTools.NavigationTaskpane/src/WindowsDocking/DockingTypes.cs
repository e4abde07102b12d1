using System;
using System.Drawing;

namespace Talrotro.OfficeTools.WindowsDocking
{
    /// <summary>
    /// The side of the Excel window the pane sits on.
    /// </summary>
    public enum TilingDirection
    {
        None,
        Left,
        Right
    }

    /// <summary>
    /// The bounds the locator chose for the pane.
    /// </summary>
    public class AttachmentEventArgs : EventArgs
    {
        public AttachmentEventArgs(Size size, Point location)
        {
            Size = size;
            Location = location;
        }

        public Size Size { get; private set; }

        public Point Location { get; private set; }
    }

    /// <summary>
    /// How many steps the sheet must scroll right.
    /// </summary>
    public class ControllerNavigationEventArgs : EventArgs
    {
        public ControllerNavigationEventArgs(int numberOfMoves)
        {
            NumberOfMoves = numberOfMoves;
        }

        public int NumberOfMoves { get; private set; }
    }
}
