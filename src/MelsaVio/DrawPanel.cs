using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace MelsaVio
{
    public class DrawPanel : Panel
    {
        private Bitmap _canvas;
        private Graphics _canvasGraphics;

        public event PaintEventHandler OnCanvasInitialized;

        // Specifies the image that is drawn on the panel and is drawn on, directly or indirectly, by using the CanvasGraphics object
        public Bitmap Canvas
        {
            get => _canvas;
            set
            {
                // The old Graphics is disposed before its bitmap because it draws into that
                // bitmap.
                _canvasGraphics?.Dispose();
                _canvas?.Dispose();
                _canvas = value;
                // Setting null throws here, after the old bitmap and graphics are already
                // disposed, so the panel is left holding the disposed-of field values.
                Size = _canvas.Size;
                _canvasGraphics = Graphics.FromImage(_canvas);
                using (Brush brush = new SolidBrush(BackColor))
                {
                    _canvasGraphics.FillRectangle(brush, new Rectangle(Point.Empty, _canvas.Size));
                    // Handlers draw the initial content after the fill, through the same Graphics,
                    // and must not keep the PaintEventArgs after this call.
                    OnCanvasInitialized?.Invoke(this, new PaintEventArgs(_canvasGraphics, new Rectangle(Point.Empty, _canvas.Size)));
                    Invalidate();
                }
            }
        }

        // Provides a Graphics object associated with the Canvas property
        public Graphics CanvasGraphics => _canvasGraphics;

        public DrawPanel()
        {
            InitializeComponent();
            SetStyle(
                ControlStyles.OptimizedDoubleBuffer |
                ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint, true);
            // Uses the panel's size at construction; a zero width or height makes the Bitmap
            // constructor throw.
            _canvas = new Bitmap(Size.Width, Size.Height, PixelFormat.Format32bppRgb);
            _canvasGraphics = Graphics.FromImage(_canvas);
            // The canvas is released on Disposed rather than in Dispose(bool).
            Disposed += OnDisposed;
        }

        // Overriding PaintEventHandler to bypass the creation of GDI+ buffer and using Canvas as a direct, screen resolution-independent display.
        protected override void OnPaint(PaintEventArgs e) { }
        // Overriding PaintEventHandler to paint the canvas if a paint event occurs.
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (_canvas == null) return;
            // Stretches the canvas to the panel size, though the Canvas setter makes both sizes
            // equal until the panel is resized.
            e.Graphics.DrawImage(Canvas, new Rectangle(Point.Empty, Size), new Rectangle(Point.Empty, _canvas.Size), GraphicsUnit.Pixel);
        }

        private void OnDisposed(object sender, EventArgs e)
        {
            CanvasGraphics?.Dispose();
            Canvas?.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
