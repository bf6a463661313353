/*
 * An abstract control that lays out values of type T in a grid of ColumnCount columns with row and
 * column headers, drawn onto an off-screen bitmap that OnPaint copies to the screen. Changing the
 * cell count, columns, padding or visual properties rebuilds the bitmap through CreateGrid.
 * UpdateSize fits the height to the row count, and the resize that follows also calls CreateGrid.
 * CreateGrid draws only the background and headers, so subclasses draw cell contents by overriding
 * DrawCell, which Draw calls for every index on the shared graphics. Mouse positions map to a cell
 * index, used as the selection on click and for Tips tooltips on hover.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MelsaVio
{
    /// <summary>
    /// Base Grid Control for RegisterView
    /// </summary>
    /// <typeparam name="T">DataSource</typeparam>
    public abstract class GridControl<T> : UserControl
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SortedSet<RangeText> Tips
        {
            get { return tips; }
            // A null value becomes an empty set, so the lookup in OnMouseMove never meets null.
            set { tips = value ?? new SortedSet<RangeText>(); }
        }

        [Category("Grid")]
        public int CellCount { get => values.Length; set { values = new T[value]; UpdateSize(); CreateGrid(); } }
        /// <summary>
        /// Indices outside 0..CellCount-1 return default(T) instead of throwing.
        /// </summary>
        public T GetValue(int index) => index < CellCount && index >= 0 ? values[index] : default;
        public T this[int index] { get => GetValue(index); }
        protected T[] values = Array.Empty<T>();

        SortedSet<RangeText> tips = new SortedSet<RangeText>();
        /// <summary>
        /// The width is the left strip reserved for row headers and the height is the top strip
        /// reserved for column headers.
        /// </summary>
        Size gridMargin = new Size(30, 20);

        protected SolidBrush textBrush = new SolidBrush(DefaultForeColor);

        #region Visual properties

        private bool reverseOrder = false;

        [Category("Grid")]
        public bool ReverseOrder  //When true, the grid cells are placed in reverse order
        {
            get { return reverseOrder; }
            set { reverseOrder = value; CreateGrid(); }
        }

        int columnCount = 10;
        [Category("Grid")]
        public virtual int ColumnCount
        {
            get => columnCount;
            set
            {
                // Values below 1 are clamped to 1, so the divisions by ColumnCount in CellSize,
                // UpdateSize and CreateGrid never divide by zero.
                value = Math.Max(value, 1);
                columnCount = value;
                UpdateSize();
                CreateGrid();
            }
        }
        protected override void OnResize(EventArgs e)  //when the control is resized, recreate the graphics object
        {
            base.OnResize(e);
            CreateGrid();
        }
        public virtual Size CellSize
        {
            // Integer division sets the width, e.g. a 330 px control with 30 px padding and 10
            // columns gives 30 px cells. The height is fixed at 20.
            get { return new Size((Size - GridPadding).Width / ColumnCount, 20); }
        }

        [Category("Grid")]
        public Size GridPadding //Padding between the grid and the display canvas.
        {
            get => gridMargin;
            set
            {
                gridMargin = value;
                UpdateSize();
            }
        }
        public override Color ForeColor
        {
            // Only the setter is overridden. The brush it updates is the one used for header text.
            set { textBrush.Color = value; base.ForeColor = value; CreateGrid(); }
        }
        [Category("Grid")]
        public Color CellColor
        {
            // The only setter writes BackColor, which CreateGrid uses to fill the background.
            set { base.BackColor = value; CreateGrid(); }
        }

        HeaderType columnHeader = HeaderType.Index;
        [Category("Grid")]
        public HeaderType ColumnHeader
        {
            get => columnHeader;
            set { columnHeader = value; CreateGrid(); }
        }
        string[] columnText = Array.Empty<string>();
        [Category("Grid")]
        public string[] ColumnText
        {
            get => columnText;
            set { columnText = value ?? Array.Empty<string>(); CreateGrid(); }
        }
        HeaderType rowHeader = HeaderType.Index;
        [Category("Grid")]
        public HeaderType RowHeader
        {
            get => rowHeader;
            set { rowHeader = value; CreateGrid(); }
        }
        string[] rowText = Array.Empty<string>();
        [Category("Grid")]
        public string[] RowText
        {
            get => rowText;
            set { rowText = value ?? Array.Empty<string>(); CreateGrid(); }
        }

        #endregion

        protected Bitmap canvas;
        protected Graphics graphics;
        private bool loaded;

        public GridControl()
        {
            InitializeComponent();

            CreateGrid();
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The flag makes sure the Disposed handler is attached once even if OnLoad runs again.
            if (loaded) return;
            loaded = true;

            Disposed += OnDispose;
        }
        protected void OnDispose(object sender, EventArgs e)
        {
            canvas?.Dispose();
            graphics?.Dispose();
            textBrush?.Dispose();
        }

        StringFormat format = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.Character };
        protected override void OnPaint(PaintEventArgs e)
        {
            if (canvas != null)
            {
                // Copies the whole canvas at the origin whenever any area needs repainting; with
                // no canvas, for example when CellCount is 0, nothing is drawn.
                if (!e.ClipRectangle.IsEmpty)
                    e.Graphics.DrawImage(canvas, Point.Empty);
            }
        }

        public event Action<int, T> ViewValueChanged;
        public void OnViewValueChanged(int index, T value)
        {
            ViewValueChanged?.Invoke(index, value);
        }

        protected int selectedIndex = -1;

        protected override void OnMouseClick(MouseEventArgs e)
        {
            var pt = Point.Empty;

            // With margin 30x20 and 30x20 cells, a click at (95, 45) gives column 65/30 = 2 and
            // row 25/20 = 1, i.e. index 2 + 10*1 = 12 with 10 columns. In reverse order the column
            // is counted from the right edge without the margin.
            if (!ReverseOrder)
                pt.X = (e.X - gridMargin.Width) / CellSize.Width;
            else
                pt.X = (Size.Width - e.X) / CellSize.Width;
            pt.Y = (e.Y - gridMargin.Height) / CellSize.Height;

            // Clicks beyond the last cell are clamped to the last index.
            selectedIndex = Math.Min(CellCount - 1, pt.X + columnCount * pt.Y);
            base.OnMouseClick(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var pt = Point.Empty;

            if (!ReverseOrder)
                pt.X = (e.X - gridMargin.Width) / CellSize.Width;
            else
                pt.X = (Size.Width - e.X) / CellSize.Width;
            pt.Y = (e.Y - gridMargin.Height) / CellSize.Height;

            int t_index = Math.Min(CellCount - 1, pt.X + columnCount * pt.Y);

            // The hovered index is converted to RangeText to search the set; which entry matches
            // depends on RangeText's conversion and ordering.
            if (Tips.TryGetValue((RangeText)t_index, out RangeText tipText))
            {
                // For a tip covering more than one cell, the offset from Start is appended, e.g.
                // Start 4, End 8, hovering index 6 gives the tip text followed by " 2".
                string text = tipText.Text + " " + ((tipText.End - tipText.Start > 1) ? (t_index - tipText.Start).ToString() : "");

                toolTip1.SetToolTip(this, text);
                toolTip1.Active = true;
            }
            else
                toolTip1.Active = false;
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Losing focus clears the selection, so selectedIndex is -1 until the next click.
            selectedIndex = -1;
            base.OnLostFocus(e);
        }

        #region Draw grid methods

        private void UpdateSize()
        {
            // Rows are CellCount divided by ColumnCount, rounded up, e.g. 25 cells in 10 columns
            // give 3 rows and a height of 3*20 + 20 = 80. Changing Size raises OnResize, which
            // rebuilds the grid.
            var s = new Size(Math.Max(1, Size.Width), Math.Max(1, CellSize.Height * (CellCount / ColumnCount + (CellCount % ColumnCount > 0 ? 1 : 0)) + GridPadding.Height));

            if (Size != s)
                Size = s;
        }

        /// <summary>
        /// Creates the graphics object based on the parameters and the current grid size
        /// </summary>
        public virtual void CreateGrid()
        {
            // The old bitmap and graphics are released before new ones are made. When CellCount is
            // 0 both stay null.
            if (canvas != null)
                this.SafeInvoke(() =>
                {
                    canvas?.Dispose();
                    graphics?.Dispose();
                    canvas = null;
                    graphics = null;
                });

            if (CellCount == 0)
                return;

            canvas = new Bitmap(Math.Max(Size.Width, 1), Math.Max(1, Size.Height));
            graphics = Graphics.FromImage(canvas);

            using (SolidBrush bg = new SolidBrush(base.BackColor))
                graphics.FillRectangle(bg, new Rectangle(Point.Empty, canvas.Size));

            //Draw column headers
            if (ColumnHeader != HeaderType.None)
            {
                // With fewer cells than columns, only as many headers are drawn as there are
                // cells.
                int c = Math.Min(CellCount, ColumnCount);
                for (int i = 0; i < c; i++)
                {
                    // In Index mode the header is the column number. Otherwise it is the
                    // ColumnText entry, or empty when the array is too short.
                    string text = (columnHeader == HeaderType.Index) ? i.ToString() : ColumnText.ElementAtOrDefault(i) ?? "";
                    // In reverse order header positions are mirrored, so column 0 is drawn at the
                    // rightmost slot.
                    int index = ReverseOrder ? c - i - 1 : i;
                    // Each header is inset 5 px on both sides inside the top strip of GridPadding
                    // height.
                    graphics.DrawString(text, RegisterView.boldFont, textBrush, new RectangleF((new PointF(CellSize.Width * index + GridPadding.Width + 5, 0)), new Size(CellSize.Width - 10, gridMargin.Height)), format);
                }
            }
            //Draw row headers
            if (RowHeader != HeaderType.None)
            {
                // Rounds up, e.g. 25 cells in 10 columns give 3 rows. In Index mode each row shows
                // the index of its first cell: 0, 10, 20.
                int r = (CellCount - 1) / ColumnCount + 1;
                for (int i = 0; i < r; i++)
                {
                    string text = (rowHeader == HeaderType.Index) ? (i * ColumnCount).ToString() : RowText.ElementAtOrDefault(i) ?? "";
                    graphics.DrawString(text, RegisterView.boldFont, textBrush, new RectangleF((new PointF(0, CellSize.Height * i + GridPadding.Height)), new Size(gridMargin.Width, CellSize.Height)), RegisterView.format);
                }
            }
        }
        /// <summary>
        /// Draws all the cells in the grid
        /// </summary>
        public virtual void Draw()
        {
            // Because CreateGrid replaces the canvas with only the background and headers, Draw is
            // needed after every rebuild to put the cell contents back.
            for (int i = 0; i < CellCount; i++)
                DrawCell(i);
        }

        public virtual void DrawCell(int index) { }
        #endregion

        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        [MemberNotNull(nameof(toolTip1),nameof(components))]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new ToolTip(this.components);

            this.SuspendLayout();
            this.toolTip1.AutomaticDelay = 0;
            this.toolTip1.UseAnimation = false;
            this.toolTip1.UseFading = false;
            this.Name = "GridControl";
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Shows the Tips text for the hovered cell with no delay, animation or fading.
        /// </summary>
        private ToolTip toolTip1;

        #endregion
    }
}
