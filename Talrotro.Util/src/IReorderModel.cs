namespace Talrotro.Util
{
	/// <summary>
	/// An ordered list whose items the user can drag to a new place.
	/// </summary>
	public interface IReorderModel
	{
		/// <summary>
		/// Moves the item at sourceIndex so that it ends up at targetIndex.
		/// </summary>
		void Move(int sourceIndex, int targetIndex);
	}
}
