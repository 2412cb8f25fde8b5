// Stand-in for the Krypton Toolkit control library, which no package registry serves: a small
// Windows Forms library with only the members that the updater's pages use. The panels paint the
// gradient between their two colours and their image, and the border edges paint their line.
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ComponentFactory.Krypton.Toolkit
{
    public enum PaletteColorStyle { LinearVertical, OneNote, Rounded }

    public enum PaletteImageStyle { CenterMiddle, CenterRight, Tile }

    public enum LabelStyle { NormalControl }

    /// <summary>
    /// The look that a control takes in every state.
    /// </summary>
    public class PaletteBack
    {
        public Color Color1 { get; set; }
        public Color Color2 { get; set; }
        public PaletteColorStyle ColorStyle { get; set; }
        public Image Image { get; set; }
        public PaletteImageStyle ImageStyle { get; set; }

        /// <summary>
        /// Fills the box from Color1 at the top to Color2 at the bottom, then draws the image.
        /// </summary>
        public void Paint(Graphics graphics, Rectangle box)
        {
            if (box.Width <= 0 || box.Height <= 0)
                return;
            using (Brush brush = new LinearGradientBrush(box, Color1, Color2, LinearGradientMode.Vertical))
                graphics.FillRectangle(brush, box);
            if (Image == null)
                return;
            if (ImageStyle == PaletteImageStyle.Tile)
            {
                using (Brush brush = new TextureBrush(Image))
                    graphics.FillRectangle(brush, box);
                return;
            }
            int x = ImageStyle == PaletteImageStyle.CenterRight ? box.Right - Image.Width : box.X + (box.Width - Image.Width) / 2;
            graphics.DrawImage(Image, x, box.Y + (box.Height - Image.Height) / 2, Image.Width, Image.Height);
        }
    }

    public class KryptonPanel : Panel, ISupportInitialize
    {
        public KryptonPanel()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            StateCommon.Paint(e.Graphics, ClientRectangle);
        }

        public PaletteBack StateCommon { get; } = new PaletteBack();
    }

    public class KryptonWrapLabel : Label
    {
        public KryptonWrapLabel()
        {
            BackColor = Color.Transparent;
        }
    }

    public class KryptonBorderEdge : Control
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            using (Brush brush = new SolidBrush(StateCommon.Color1))
                e.Graphics.FillRectangle(brush, ClientRectangle);
        }

        public PaletteBack StateCommon { get; } = new PaletteBack();
    }

    /// <summary>
    /// The caption of a button or a check box: Values.Text is the control's Text.
    /// </summary>
    public class ButtonValues
    {
        public ButtonValues(Control owner)
        {
            m_owner = owner;
        }

        public string Text
        {
            get { return m_owner.Text; }
            set { m_owner.Text = value; }
        }

        private readonly Control m_owner;
    }

    public class KryptonButton : Button
    {
        public KryptonButton()
        {
            Values = new ButtonValues(this);
        }

        public ButtonValues Values { get; }
    }

    public class KryptonCheckBox : CheckBox
    {
        public KryptonCheckBox()
        {
            Values = new ButtonValues(this);
            BackColor = Color.Transparent;
        }

        public LabelStyle LabelStyle { get; set; }

        public ButtonValues Values { get; }
    }
}
