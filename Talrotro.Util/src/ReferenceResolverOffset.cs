/*
 * Wraps another IReferenceResolver and moves every offset by the stored origin, through Offset.Add
 * with the origin's column and row, before passing it on. Both ends of a range get the same shift,
 * and the absolute flags pass through unchanged.
 */
namespace Talrotro.Util
{
	public class ReferenceResolverOffset : IReferenceResolver
	{
		private readonly IReferenceResolver underlying;
		private readonly Offset origin;

		public ReferenceResolverOffset(IReferenceResolver underlying, Offset origin)
		{
			this.underlying = underlying;
			this.origin = origin;
		}

		public string Resolve(Offset offset, bool rowAbsolute, bool columnAbsolute)
		{
			return underlying.Resolve(offset.Add(origin.col, origin.row), rowAbsolute, columnAbsolute);
		}

		public string ResolveRange(Offset offset1, Offset offset2, bool rowAbsolute, bool columnAbsolute)
		{
			return underlying.ResolveRange(offset1.Add(origin.col, origin.row), offset2.Add(origin.col, origin.row), rowAbsolute, columnAbsolute);
		}
	}
}
