using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Talrotro.OfficeTools.Controls
{
    /// <summary>
    /// A panel with a caption line at its top (the WinForms section frame of the wizard steps).
    /// </summary>
    public class SectionPanel : Panel
    {
        private string _section = string.Empty;

        public SectionPanel()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>The caption; it may be set from a worker thread.</summary>
        [DefaultValue("")]
        public string Section
        {
            get { return _section; }
            set
            {
                if (InvokeRequired)
                {
                    BeginInvoke((MethodInvoker)(() => Section = value));
                    return;
                }
                _section = value ?? string.Empty;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, _section, bold, new Point(2, 0), ForeColor);
                int y = bold.Height / 2;
                int x = TextRenderer.MeasureText(_section, bold).Width + 4;
                if (x < Width)
                    e.Graphics.DrawLine(SystemPens.ControlDark, x, y, Width - 2, y);
            }
        }
    }
}
