namespace WizardControls
{
	/// <summary>
	/// An entry of a list control: the value it stands for and the text shown.
	/// </summary>
	public class DisplayItem<T>
	{
		public DisplayItem(T value, string text)
		{
			Value = value;
			Text = text;
		}

		public T Value { get; private set; }

		public string Text { get; private set; }

		public override string ToString()
		{
			return Text;
		}
	}
}
