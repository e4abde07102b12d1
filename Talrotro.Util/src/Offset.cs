namespace Talrotro.Util
{
    /// <summary>
    /// A column and row distance from an origin; immutable. A class, so that "no offset" can be null.
    /// </summary>
    public class Offset
    {
        public readonly int col;
        public readonly int row;

        public Offset(int col, int row)
        {
            this.col = col;
            this.row = row;
        }

        public Offset Add(int col, int row)
        {
            return new Offset(this.col + col, this.row + row);
        }

        public override bool Equals(object obj)
        {
            Offset other = obj as Offset;
            return other != null && other.col == this.col && other.row == this.row;
        }

        public override int GetHashCode()
        {
            return (this.col * 397) ^ this.row;
        }

        public override string ToString()
        {
            return string.Format("({0},{1})", this.col, this.row);
        }
    }
}
