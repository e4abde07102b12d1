namespace Talrotro.Util.Report
{
    /// <summary>
    /// One column segment of a segmented layout: the column it is placed at and how many columns it takes.
    /// </summary>
    public class Segment
    {
        public Segment(int start, int size)
        {
            this.Start = start;
            this.Size = size;
        }

        public int Start { get; private set; }

        public int Size { get; private set; }
    }
}
