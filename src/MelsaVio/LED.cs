using System.Drawing;
using System.Drawing.Drawing2D;

namespace MelsaVio
{
    /// <summary>
    /// Drawing model of one lamp. It is not a control: LEDControl, LEDGrid and the layout controls
    /// position it and call DrawIR on their own Graphics.
    /// </summary>
    public class LED
    {
        public enum DrawShape
        {
            Circle,
            Square
        }

        public DrawShape Shape { get; set; } = DrawShape.Circle;
        public Color ActiveColor { get; set; } = Color.Lime;
        public Color InactiveColor { get; set; } = Color.DarkGreen;

        public Point Location
        {
            get => bound.Location;
            set => bound.Location = value;
        }
        public Size Size
        {
            get => bound.Size;
            set => bound.Size = value;
        }
        public Rectangle Bound => bound;

        private bool state;
        public bool State
        {
            get => state;
            set
            {
                // Only a real change raises the flag, so owners can tell which lamps need a
                // redraw.
                if (state != value)
                    updated = true;
                state = value;
            }
        }

        /// <summary>
        /// Raised when the lamp changed since it was last drawn; DrawIR clears it.
        /// </summary>
        public bool updated = true;

        private Rectangle bound;

        public void DrawIR(Graphics g)
        {
            updated = false;
            if (bound.Width <= 0 || bound.Height <= 0)
                return;

            // The lamp is drawn one pixel inside its bound so the outline is not clipped.
            var lamp = new Rectangle(bound.X, bound.Y, bound.Width - 1, bound.Height - 1);
            var oldMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (var brush = new SolidBrush(State ? ActiveColor : InactiveColor))
            {
                if (Shape == DrawShape.Circle)
                {
                    g.FillEllipse(brush, lamp);
                    g.DrawEllipse(Pens.Black, lamp);
                }
                else
                {
                    g.FillRectangle(brush, lamp);
                    g.DrawRectangle(Pens.Black, lamp);
                }
            }
            g.SmoothingMode = oldMode;
        }
    }
}
