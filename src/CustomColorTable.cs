/*
 * Reads the UI background colour from the main configuration once, at construction. When that
 * colour is set, it paints the tool strip gradient and border in that single flat colour; an empty
 * colour falls back to the base table with system colours.
 */
using System.Drawing;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Tool bar colours of the configured user interface theme
    public class CustomColorTable : ProfessionalColorTable
    {
        private Color _themeColor;

        public CustomColorTable()
        {
            _themeColor = Configuration.getMainConfiguration().getUiBackgroundColor();
            UseSystemColors = _themeColor.IsEmpty;
        }

        public override Color ToolStripGradientBegin  { get { return _themeColor.IsEmpty ? base.ToolStripGradientBegin : _themeColor; } }
        public override Color ToolStripGradientMiddle { get { return _themeColor.IsEmpty ? base.ToolStripGradientMiddle : _themeColor; } }
        public override Color ToolStripGradientEnd    { get { return _themeColor.IsEmpty ? base.ToolStripGradientEnd : _themeColor; } }
        public override Color ToolStripBorder         { get { return _themeColor.IsEmpty ? base.ToolStripBorder : _themeColor; } }
    }
}
