// Stand-in for the ProgressODoom progress bar library, which no package registry serves: a small
// Windows Forms library with only the members that the updater's pages use. The bar paints its
// background, the part filled in proportion to Value between Minimum and Maximum, and its border.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ProgressODoom
{
    public enum ProgressType { Normal, Smooth }

    /// <summary>
    /// Paints one layer of a progress bar into a box.
    /// </summary>
    public interface IPainter
    {
        void Paint(Graphics graphics, Rectangle box);
    }

    public class GradientBackgroundPainter : IPainter
    {
        public Color BottomColor { get; set; }
        public IPainter GlossPainter { get; set; }
        public Color TopColor { get; set; }

        public void Paint(Graphics graphics, Rectangle box)
        {
            using (Brush brush = new LinearGradientBrush(box, TopColor, BottomColor, LinearGradientMode.Vertical))
                graphics.FillRectangle(brush, box);
            if (GlossPainter != null)
                GlossPainter.Paint(graphics, box);
        }
    }

    public class PlainBorderPainter : IPainter
    {
        public enum PlainBorderStyle { Default, Flat }

        public Color Color { get; set; }
        public bool RoundedCorners { get; set; }
        public PlainBorderStyle Style { get; set; }

        public void Paint(Graphics graphics, Rectangle box)
        {
            using (Pen pen = new Pen(Color))
                graphics.DrawRectangle(pen, box.X, box.Y, box.Width - 1, box.Height - 1);
        }
    }

    /// <summary>
    /// Fills the progress with its colour, lit by the highlight at the top.
    /// </summary>
    public class MetalProgressPainter : IPainter
    {
        public Color Color { get; set; }
        public IPainter GlossPainter { get; set; }
        public Color Highlight { get; set; }
        public IPainter ProgressBorderPainter { get; set; }

        public void Paint(Graphics graphics, Rectangle box)
        {
            using (Brush brush = new LinearGradientBrush(box, Highlight, Color, LinearGradientMode.Vertical))
                graphics.FillRectangle(brush, box);
            if (GlossPainter != null)
                GlossPainter.Paint(graphics, box);
            if (ProgressBorderPainter != null)
                ProgressBorderPainter.Paint(graphics, box);
        }
    }

    public class ProgressBarEx : Control
    {
        public ProgressBarEx()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle box = ClientRectangle;
            if (BackgroundPainter != null)
                BackgroundPainter.Paint(e.Graphics, box);
            box.Inflate(-ProgressPadding, -ProgressPadding);
            int range = Maximum - Minimum;
            int filled = range > 0 ? (int)((long)box.Width * (Math.Min(Math.Max(Value, Minimum), Maximum) - Minimum) / range) : 0;
            if (ProgressPainter != null && filled > 0 && box.Height > 0)
                ProgressPainter.Paint(e.Graphics, new Rectangle(box.X, box.Y, filled, box.Height));
            if (BorderPainter != null)
                BorderPainter.Paint(e.Graphics, ClientRectangle);
        }

        public IPainter BackgroundPainter { get; set; }
        public IPainter BorderPainter { get; set; }
        public int MarqueePercentage { get; set; }
        public int MarqueeSpeed { get; set; }
        public int MarqueeStep { get; set; }
        public int Maximum { get; set; }
        public int Minimum { get; set; }
        public int ProgressPadding { get; set; }
        public IPainter ProgressPainter { get; set; }
        public ProgressType ProgressType { get; set; }
        public bool ShowPercentage { get; set; }

        public int Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                Invalidate();
            }
        }

        private int m_value;
    }
}
