namespace WizardControls
{
    /// <summary>
    /// A combo box entry: a value and its text. Bind with DisplayMember "DisplayProp" and
    /// ValueMember "DataValueProp".
    /// </summary>
    public class ComboItem<T>
    {
        private readonly string _text;

        public ComboItem(T value, string text)
        {
            DataValue = value;
            _text = text;
        }

        public T DataValue { get; set; }

        public string DisplayProp => _text;

        public T DataValueProp => DataValue;

        public override string ToString() => _text;
    }
}
