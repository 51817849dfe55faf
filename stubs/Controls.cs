// Stand-ins for the maker's controls (ryControls.Controls and Tom.Component), which are not
// served: plain Windows Forms controls with only what frmUpdate uses.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ryControls.Controls
{
    /// <summary>
    /// 彩色底的按钮，文字用前景色
    /// </summary>
    public class ButtonEx : Button
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Enabled ? Color.FromArgb(0, 122, 204) : Color.Gray);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }

    public class ComboBoxEx : ComboBox
    {
    }

    /// <summary>
    /// 带边框的面板
    /// </summary>
    public class PanelEx : Panel
    {
        public PanelEx()
        {
            BorderStyle = BorderStyle.FixedSingle;
        }
    }
}

namespace Tom.Component
{
    /// <summary>
    /// 自动换行的标签，行间距可设，高度随文字增长
    /// </summary>
    public class LabelTx : Control
    {
        private int lineDistance;

        [Description("行间距")]
        public int LineDistance
        {
            get
            {
                return lineDistance;
            }
            set
            {
                lineDistance = value;
                FitHeight();
            }
        }

        private List<string> WrapLines()
        {
            List<string> lines = new List<string>();
            foreach (string para in Text.Replace("\r\n", "\n").Split('\n'))
            {
                string line = "";
                foreach (char c in para)
                {
                    if (line.Length > 0 && TextRenderer.MeasureText(line + c, Font).Width > Width)
                    {
                        lines.Add(line);
                        line = "";
                    }
                    line += c;
                }
                lines.Add(line);
            }
            return lines;
        }

        private void FitHeight()
        {
            Height = WrapLines().Count * (Font.Height + lineDistance);
            Invalidate();
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            FitHeight();
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            FitHeight();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int y = 0;
            foreach (string line in WrapLines())
            {
                TextRenderer.DrawText(e.Graphics, line, Font, new Point(0, y), ForeColor);
                y += Font.Height + lineDistance;
            }
        }
    }
}
