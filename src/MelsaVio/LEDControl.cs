/*
 * A user control that shows one LED object, kept in ledImage. The Shape, State and color setters
 * pass their value to ledImage and ask the control to repaint. OnSizeChanged keeps the LED's size
 * equal to the control's size. All drawing happens in OnPaintBackground, which draws the LED onto
 * the background's Graphics.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MelsaVio
{
    public class LEDControl : UserControl
    {
        private IContainer components;

        [Category("LED")]
        public LED.DrawShape Shape
        {
            get
            {
                return ledImage.Shape;
            }
            set
            {
                ledImage.Shape = value;
                this.SafeInvoke(() => Invalidate());
            }
        }

        public bool State
        {
            get { return ledImage.State; }
            set
            {
                // Setting State to the value it already has does nothing, so repeated updates with
                // an unchanged state cause no repaint.
                if (ledImage.State != value)
                {
                    ledImage.State = value;
                    this.SafeInvoke(() => Invalidate());

                }
            }
        }

        [Category("LED")]
        public Color ActiveColor
        {
            get { return ledImage.ActiveColor; }
            set
            {
                ledImage.ActiveColor = value;
                this.SafeInvoke(() => Invalidate());
            }
        }


        [Category("LED")]
        public Color InactiveColor
        {
            get { return ledImage.InactiveColor; }
            set
            {
                ledImage.InactiveColor = value;
                this.SafeInvoke(() => Invalidate());
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // WS_EX_COMPOSITED makes Windows paint the window and its children
                // double-buffered, which cuts flicker when the LED is repainted often.
                cp.ExStyle |= 0x02000000;  // Turn on WS_EX_COMPOSITED
                return cp;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            ledImage.Size = Size;
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// The base method is not called, so handlers attached to the Paint event are never raised.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // The background has just been repainted, so the LED is flagged updated and drawn over
            // it again.
            ledImage.updated = true;
            ledImage.DrawIR(e.Graphics);
        }

        /// <summary>
        /// This is a field initializer, so it runs before the constructor body. The LED therefore
        /// already exists when InitializeComponent sets Size and OnSizeChanged reads it.
        /// </summary>
        public LED ledImage = new LED();

        public LEDControl()
        {
            InitializeComponent();
            // This syncs the LED with the 30x30 size that InitializeComponent set.
            ledImage.Size = Size;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.None;
            Name = "LEDControl";
            Size = new Size(30, 30);
            ResumeLayout(false);
        }
    }
}
