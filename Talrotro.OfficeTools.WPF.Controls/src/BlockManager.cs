using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

[assembly: InternalsVisibleTo("Talrotro.OfficeTools.WPF.Controls.Tests")]

namespace Talrotro.OfficeTools.WPF.Controls
{
    /// <summary>
    /// Segment editor behind TimePicker: the format is split into blocks (yyyy, MM, dd, HH, mm,
    /// tt... and the literal text between them). One field block is selected at a time; arrows
    /// and the wheel step it, digits type into it, Left and Right move between fields.
    /// </summary>
    internal class BlockManager
    {
        private readonly TimePicker _timePicker;
        private readonly List<Block> _blocks;
        private readonly List<Block> _fields = new List<Block>();
        private int _selected;
        private string _typed = string.Empty;

        internal BlockManager(TimePicker timePicker, string format)
        {
            _timePicker = timePicker;
            _blocks = Block.Parse(format);
            foreach (Block block in _blocks)
            {
                if (block.IsField)
                {
                    _fields.Add(block);
                }
            }
            // Typed digits belong to one visit of a field; leaving the box starts afresh.
            _timePicker._textBox.LostFocus += (s, e) => _typed = string.Empty;
            Render();
        }

        internal void Render()
        {
            _timePicker._textBox.Text = Block.Format(_blocks, _timePicker.InternalValue);
            Select();
        }

        internal void Change(int value, bool upDown)
        {
            if (_fields.Count == 0 || !_timePicker.Checked)
            {
                return;
            }
            if (upDown)
            {
                _typed = string.Empty;
            }
            DateTime current = _timePicker.InternalValue;
            DateTime changed = _fields[_selected].Change(current, value, upDown);
            if (changed != current)
            {
                // Setting Value renders the text again.
                _timePicker.Value = changed;
            }
            else
            {
                Select();
            }
        }

        internal void ChangeValue(int digit)
        {
            if (_fields.Count == 0)
            {
                return;
            }
            Block field = _fields[_selected];
            _typed += digit;
            if (!field.Accepts(int.Parse(_typed)))
            {
                _typed = digit.ToString();
            }
            int typedValue = int.Parse(_typed);
            bool complete = _typed.Length >= field.MaxDigits;
            if (complete)
            {
                _typed = string.Empty;
            }
            // A year waits for all its digits; other fields take each digit as it comes.
            if (field.Kind != 'y' || complete)
            {
                Change(typedValue, false);
            }
        }

        internal void ReSelect()
        {
            int caret = _timePicker._textBox.SelectionStart;
            for (int i = 0; i < _fields.Count; i++)
            {
                if (caret <= _fields[i].Start + _fields[i].Length)
                {
                    _selected = i;
                    break;
                }
            }
            _typed = string.Empty;
            // Rendering again also brings the text up to date after the check box was ticked.
            Render();
        }

        internal void Left()
        {
            Move(-1);
        }

        internal void Right()
        {
            Move(1);
        }

        private void Move(int step)
        {
            if (_fields.Count == 0)
            {
                return;
            }
            _selected = (_selected + step + _fields.Count) % _fields.Count;
            _typed = string.Empty;
            Select();
        }

        private void Select()
        {
            if (_fields.Count > 0)
            {
                _timePicker._textBox.Select(_fields[_selected].Start, _fields[_selected].Length);
            }
        }
    }

    /// <summary>
    /// One piece of a date/time format: a field pattern such as "MM" or a literal such as "/".
    /// Start and Length give where the last Format placed it in the text.
    /// </summary>
    internal class Block
    {
        private const string FIELD_CHARS = "yMdhHmst";

        internal string Pattern { get; private set; }
        internal bool IsField { get; private set; }
        internal int Start { get; private set; }
        internal int Length { get; private set; }

        /// <summary>
        /// The field letter, with H and h both as 'h' (hour).
        /// </summary>
        internal char Kind
        {
            get { return Pattern[0] == 'H' ? 'h' : Pattern[0]; }
        }

        internal int MaxDigits
        {
            get { return Kind == 'y' && Pattern.Length > 2 ? 4 : 2; }
        }

        internal static List<Block> Parse(string format)
        {
            List<Block> blocks = new List<Block>();
            StringBuilder literal = new StringBuilder();
            int i = 0;
            while (i < format.Length)
            {
                char c = format[i];
                if (FIELD_CHARS.IndexOf(c) >= 0)
                {
                    int end = i;
                    while (end < format.Length && format[end] == c)
                    {
                        end++;
                    }
                    AddLiteral(blocks, literal);
                    blocks.Add(new Block { Pattern = format.Substring(i, end - i), IsField = true });
                    i = end;
                }
                else if (c == '\'' || c == '"')
                {
                    int end = format.IndexOf(c, i + 1);
                    end = end < 0 ? format.Length : end;
                    literal.Append(format, i + 1, end - i - 1);
                    i = end + 1;
                }
                else if (c == '\\' && i + 1 < format.Length)
                {
                    literal.Append(format[i + 1]);
                    i += 2;
                }
                else
                {
                    literal.Append(c);
                    i++;
                }
            }
            AddLiteral(blocks, literal);
            return blocks;
        }

        private static void AddLiteral(List<Block> blocks, StringBuilder literal)
        {
            if (literal.Length > 0)
            {
                blocks.Add(new Block { Pattern = literal.ToString() });
                literal.Length = 0;
            }
        }

        /// <summary>
        /// Writes every block for the value and records where each one lands.
        /// </summary>
        internal static string Format(List<Block> blocks, DateTime value)
        {
            StringBuilder text = new StringBuilder();
            foreach (Block block in blocks)
            {
                string part = block.IsField
                    ? value.ToString(block.Pattern.Length == 1 ? "%" + block.Pattern : block.Pattern, CultureInfo.CurrentCulture)
                    : block.Pattern;
                block.Start = text.Length;
                block.Length = part.Length;
                text.Append(part);
            }
            return text.ToString();
        }

        /// <summary>
        /// upDown true: steps the field by value, wrapping within its range (minute 59 + 1 is 0,
        /// the hour is unchanged). upDown false: sets the field to value when that is valid.
        /// </summary>
        internal DateTime Change(DateTime date, int value, bool upDown)
        {
            switch (Kind)
            {
                case 'y':
                    int year = upDown ? date.Year + value : Pattern.Length <= 2 ? CultureInfo.CurrentCulture.Calendar.ToFourDigitYear(value) : value;
                    return year < 1 || year > 9999 ? date : date.AddYears(year - date.Year);
                case 'M':
                    int month = upDown ? Wrap(date.Month - 1 + value, 12) + 1 : value;
                    return Accepts(month) ? date.AddMonths(month - date.Month) : date;
                case 'd':
                    int days = DateTime.DaysInMonth(date.Year, date.Month);
                    int day = upDown ? Wrap(date.Day - 1 + value, days) + 1 : value;
                    return day >= 1 && day <= days ? date.AddDays(day - date.Day) : date;
                case 'h':
                    int hour = upDown ? Wrap(date.Hour + value, 24)
                        : Pattern[0] == 'h' ? value % 12 + (date.Hour >= 12 ? 12 : 0) : value;
                    return upDown || Accepts(value) ? date.AddHours(hour - date.Hour) : date;
                case 'm':
                    return upDown ? date.AddMinutes(Wrap(date.Minute + value, 60) - date.Minute)
                        : Accepts(value) ? date.AddMinutes(value - date.Minute) : date;
                case 's':
                    return upDown ? date.AddSeconds(Wrap(date.Second + value, 60) - date.Second)
                        : Accepts(value) ? date.AddSeconds(value - date.Second) : date;
                case 't':
                    return upDown ? date.AddHours(date.Hour >= 12 ? -12 : 12) : date;
                default:
                    return date;
            }
        }

        /// <summary>
        /// Whether a typed number can stand for this field.
        /// </summary>
        internal bool Accepts(int value)
        {
            switch (Pattern[0])
            {
                case 'y': return value <= (MaxDigits == 4 ? 9999 : 99);
                case 'M': return value >= 1 && value <= 12;
                case 'd': return value >= 1 && value <= 31;
                case 'h': return value >= 1 && value <= 12;
                case 'H': return value <= 23;
                case 'm':
                case 's': return value <= 59;
                default: return false;
            }
        }

        private static int Wrap(int value, int range)
        {
            return ((value % range) + range) % range;
        }
    }
}
