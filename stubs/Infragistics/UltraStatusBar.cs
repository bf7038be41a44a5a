// Stand-in for Infragistics WinForms (Infragistics.Win, Infragistics.Win.UltraWinStatusBar): a plain
// status bar that shows its Text in its appearance's colours and font. Only the members TifViewer calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public enum DefaultableBoolean
    {
        Default,
        True,
        False
    }

    public class FontData
    {
        public string BoldAsString { get; set; }

        public string Name { get; set; }

        public float SizeInPoints { get; set; }
    }

    public class Appearance
    {
        private readonly FontData fontData = new FontData();

        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }

        public FontData FontData { get { return fontData; } }
    }
}

namespace Infragistics.Win.UltraWinStatusBar
{
    public class UltraStatusBar : Control, ISupportInitialize
    {
        private Appearance appearance = new Appearance();

        public UltraStatusBar()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Colours and font are copied only when an Appearance is assigned, so any change made
        /// later to the returned object's properties shows nothing in this stub, whereas
        /// Infragistics applies appearance changes as they are made.
        /// </summary>
        public Appearance Appearance
        {
            get { return appearance; }
            set
            {
                appearance = value;
                BackColor = value.BackColor;
                ForeColor = value.ForeColor;
                Font = new Font(value.FontData.Name ?? Font.Name, value.FontData.SizeInPoints > 0 ? value.FontData.SizeInPoints : Font.Size,
                    value.FontData.BoldAsString == "True" ? FontStyle.Bold : FontStyle.Regular);
            }
        }

        public DefaultableBoolean SizeGripVisible { get; set; }

        public bool WrapText { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis
                | (WrapText ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, flags);
        }
    }
}
