namespace Talrotro.OfficeTools
{
	/// <summary>
	/// Facts of this build of the Office tools.
	/// </summary>
	public static class BuildInfoResources
	{
		/// <summary>
		/// The language of this build's user interface, as the terminal's services number it
		/// (0 = English).
		/// </summary>
		public static readonly int LanguageId = 0;
	}
}
