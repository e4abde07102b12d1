using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Talrotro.Util;

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Editable override cell: selects all on focus, commits on Enter or when focus leaves, and
    /// reverts to the bound value on Esc. A cell bound to a RowDataValue keeps that value object
    /// and records the typed text in its Value, marked Overridden.
    /// </summary>
    public class OverridenTextBox : TextBox
    {
        public OverridenTextBox()
        {
            GotKeyboardFocus += (s, e) => SelectAll();
            LostKeyboardFocus += (s, e) => Commit();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Commit();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                BindingExpression expression = GetBindingExpression(TextProperty);
                if (expression != null)
                {
                    expression.UpdateTarget();
                }
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        private void Commit()
        {
            BindingExpression expression = GetBindingExpression(TextProperty);
            if (expression == null || IsReadOnly)
            {
                return;
            }
            object[] row = expression.DataItem as object[];
            string path = expression.ParentBinding.Path.Path;
            int index;
            if (row != null && path.StartsWith("[") && int.TryParse(path.Trim('[', ']'), out index)
                && index < row.Length && row[index] is RowDataValue)
            {
                RowDataValue value = (RowDataValue)row[index];
                if (!Equals(value.ToString(), Text))
                {
                    value.Value = Text;
                    value.Overridden = true;
                }
                return;
            }
            expression.UpdateSource();
        }
    }
}
