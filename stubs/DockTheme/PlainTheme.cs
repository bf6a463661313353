// Stand-in for the DockPanel Suite theme packages (ThemeVS2005/2012/2015), which are not served
// here. DockPanelSuite 3.1.1 ships no usable theme of its own, and DockPanel.Theme must be set
// before any content is shown. This is the plainest theme that lets the dock panel work: flat
// tabs, captions and auto-hide strips drawn with the system colours, no images, no animation.
// The factories it does not need to change reuse the library's own public classes.
using System.Drawing.Drawing2D;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class PlainTheme : ThemeBase
    {
        /// <summary>
        /// Unlike the VS theme packages, which also set ColorPalette, ImageService and
        /// PaintingService from their own palettes and images, this constructor sets only the
        /// extender factories and leaves the rest of ThemeBase as it is.
        /// </summary>
        public PlainTheme()
        {
            Extender.DockPaneCaptionFactory = new CaptionFactory();
            Extender.DockPaneStripFactory = new StripFactory();
            Extender.AutoHideStripFactory = new AutoHideStripFactory();
            Extender.AutoHideWindowFactory = new AutoHideWindowFactory();
            Extender.DockWindowFactory = new DockWindowFactory();
            Extender.WindowSplitterControlFactory = new WindowSplitterFactory();
            Extender.DockPaneSplitterControlFactory = new PaneSplitterFactory();
            Extender.DockIndicatorFactory = new DockIndicatorFactory();
            Extender.PaneIndicatorFactory = new PaneIndicatorFactory();
            Extender.PanelIndicatorFactory = new PanelIndicatorFactory();
            Extender.DockOutlineFactory = new DockOutlineFactory();
        }

        static string TabText(IDockContent content) => content.DockHandler.TabText ?? "";

        /// <summary>
        /// Draws a small cross, used for the close buttons.
        /// </summary>
        static void DrawCross(Graphics g, Rectangle r, Color color)
        {
            using var pen = new Pen(color, 2);
            r.Inflate(-3, -3);
            g.DrawLine(pen, r.Left, r.Top, r.Right, r.Bottom);
            g.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Top);
        }

        #region Factories
        class CaptionFactory : DockPanelExtender.IDockPaneCaptionFactory
        {
            public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane) => new PlainCaption(pane);
        }

        class StripFactory : DockPanelExtender.IDockPaneStripFactory
        {
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane) => new PlainStrip(pane);
        }

        class AutoHideStripFactory : DockPanelExtender.IAutoHideStripFactory
        {
            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel) => new PlainAutoHideStrip(panel);
        }

        class AutoHideWindowFactory : DockPanelExtender.IAutoHideWindowFactory
        {
            public DockPanel.AutoHideWindowControl CreateAutoHideWindow(DockPanel panel) => new PlainAutoHideWindow(panel);
        }

        class DockWindowFactory : DockPanelExtender.IDockWindowFactory
        {
            public DockWindow CreateDockWindow(DockPanel dockPanel, DockState dockState) => new PlainDockWindow(dockPanel, dockState);
        }

        class WindowSplitterFactory : DockPanelExtender.IWindowSplitterControlFactory
        {
            public SplitterBase CreateSplitterControl(ISplitterHost host) => new PlainSplitter(host);
        }

        class PaneSplitterFactory : DockPanelExtender.IDockPaneSplitterControlFactory
        {
            public DockPane.SplitterControlBase CreateSplitterControl(DockPane pane) => new DockPane.SplitterControlBase(pane);
        }

        class DockIndicatorFactory : DockPanelExtender.IDockIndicatorFactory
        {
            public DockPanel.DockDragHandler.DockIndicator CreateDockIndicator(DockPanel.DockDragHandler dockDragHandler) => new DockPanel.DockDragHandler.DockIndicator(dockDragHandler);
        }

        class PaneIndicatorFactory : DockPanelExtender.IPaneIndicatorFactory
        {
            /// <summary>
            /// The theme argument is ignored here. The VS themes' pane indicator factories pass it
            /// on so that the indicator can take its images from the theme; this one draws plain
            /// rectangles instead.
            /// </summary>
            public DockPanel.IPaneIndicator CreatePaneIndicator(ThemeBase theme) => new PlainPaneIndicator();
        }

        class PanelIndicatorFactory : DockPanelExtender.IPanelIndicatorFactory
        {
            /// <summary>
            /// Only the dock style is used and the theme argument is ignored, whereas the VS themes
            /// build their panel indicators from the theme's images.
            /// </summary>
            public DockPanel.IPanelIndicator CreatePanelIndicator(DockStyle style, ThemeBase theme) => new PlainPanelIndicator(style);
        }

        class DockOutlineFactory : DockPanelExtender.IDockOutlineFactory
        {
            public DockOutlineBase CreateDockOutline() => new PlainDockOutline();
        }
        #endregion

        #region Pane caption
        /// <summary>
        /// Title bar of a tool window pane: caption text, an auto-hide button and a close button.
        /// </summary>
        class PlainCaption : DockPaneCaptionBase
        {
            const int ButtonSize = 14;

            public PlainCaption(DockPane pane) : base(pane)
            {
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }

            /// <summary>
            /// Only a close button and an auto-hide button are laid out, right to left from the
            /// edge. The VS2012 and VS2015 captions also carry an options button that opens a menu
            /// of the pane's contents, which this caption lacks.
            /// </summary>
            Rectangle CloseButton => new(ClientSize.Width - ButtonSize - 3, (ClientSize.Height - ButtonSize) / 2, ButtonSize, ButtonSize);
            Rectangle AutoHideButton => new(CloseButton.Left - ButtonSize - 3, CloseButton.Top, ButtonSize, ButtonSize);

            bool ShowClose => DockPane.ActiveContent?.DockHandler.CloseButtonVisible == true;
            bool ShowAutoHide => !DockPane.IsFloat;

            protected override int MeasureHeight() => Math.Max(Font.Height, ButtonSize) + 6;

            protected override void OnRefreshChanges() => Invalidate();

            protected override void OnPaint(PaintEventArgs e)
            {
                var active = DockPane.IsActivated;
                var back = active ? SystemColors.ActiveCaption : SystemColors.InactiveCaption;
                var fore = active ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText;
                e.Graphics.Clear(back);

                var textRight = ShowAutoHide ? AutoHideButton.Left : ShowClose ? CloseButton.Left : ClientSize.Width;
                TextRenderer.DrawText(e.Graphics, DockPane.CaptionText, Font, new Rectangle(4, 0, Math.Max(0, textRight - 6), ClientSize.Height), fore,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);

                if (ShowClose)
                    DrawCross(e.Graphics, CloseButton, fore);
                if (ShowAutoHide)
                {
                    // A pin: a short bar on a stem, upright while docked and lying down while
                    // auto-hidden.
                    var r = AutoHideButton;
                    using var pen = new Pen(fore, 2);
                    if (DockPane.IsAutoHide)
                    {
                        e.Graphics.DrawLine(pen, r.Left + 2, r.Top + r.Height / 2, r.Right - 5, r.Top + r.Height / 2);
                        e.Graphics.DrawLine(pen, r.Right - 5, r.Top + 3, r.Right - 5, r.Bottom - 3);
                    }
                    else
                    {
                        e.Graphics.DrawLine(pen, r.Left + r.Width / 2, r.Top + 5, r.Left + r.Width / 2, r.Bottom - 2);
                        e.Graphics.DrawLine(pen, r.Left + 3, r.Top + 5, r.Right - 3, r.Top + 5);
                    }
                }
            }

            bool OnButton(Point p) => (ShowClose && CloseButton.Contains(p)) || (ShowAutoHide && AutoHideButton.Contains(p));

            protected override void OnMouseDown(MouseEventArgs e)
            {
                // A press on a button must not start dragging the pane.
                if (e.Button == MouseButtons.Left && OnButton(e.Location))
                {
                    DockPane.Activate();
                    return;
                }
                base.OnMouseDown(e);
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                if (e.Button != MouseButtons.Left)
                    return;

                if (ShowClose && CloseButton.Contains(e.Location))
                {
                    DockPane.CloseActiveContent();
                }
                else if (ShowAutoHide && AutoHideButton.Contains(e.Location))
                {
                    var state = DockHelper.ToggleAutoHideState(DockPane.DockState);
                    if (DockPane.ActiveContent == null || DockHelper.IsDockStateValid(state, DockPane.ActiveContent.DockHandler.DockAreas))
                    {
                        DockPane.SetDockState(state);
                        if (DockHelper.IsDockStateAutoHide(state))
                            DockPane.DockPanel.ActiveAutoHideContent = null;
                    }
                }
            }
        }
        #endregion

        #region Pane tab strip
        /// <summary>
        /// Tabs of a pane: along the top for documents (each with a close button), along the bottom
        /// for tool windows, and hidden for a tool window pane with a single content.
        /// </summary>
        class PlainStrip : DockPaneStripBase
        {
            const int TextPad = 6;
            const int TabGap = 2;
            const int CloseSize = 12;

            public PlainStrip(DockPane pane) : base(pane)
            {
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }

            bool IsDocument => Appearance == DockPane.AppearanceStyle.Document;

            protected override int MeasureHeight()
            {
                if (!IsDocument && (DockPane.IsAutoHide || Tabs.Count <= 1))
                    return 0;
                return Font.Height + 8;
            }

            Rectangle[] TabRectangles()
            {
                var rects = new Rectangle[Tabs.Count];
                var x = 0;
                for (var i = 0; i < Tabs.Count; i++)
                {
                    var width = TextRenderer.MeasureText(TabText(Tabs[i].Content), Font).Width + 2 * TextPad + (IsDocument ? CloseSize + TextPad : 0);
                    rects[i] = new Rectangle(x, 0, width, ClientSize.Height);
                    x += width + TabGap;
                }
                return rects;
            }

            Rectangle CloseRectangle(Rectangle tab) => new(tab.Right - TextPad - CloseSize, tab.Top + (tab.Height - CloseSize) / 2, CloseSize, CloseSize);

            protected override Rectangle GetTabBounds(Tab tab)
            {
                var index = Tabs.IndexOf(tab);
                return index < 0 ? Rectangle.Empty : TabRectangles()[index];
            }

            protected override int HitTest(Point point)
            {
                var rects = TabRectangles();
                for (var i = 0; i < rects.Length; i++)
                    if (rects[i].Contains(point))
                        return i;
                return -1;
            }

            // The tabs are not scrolled; a tab that does not fit stays cut off.
            protected override void EnsureTabVisible(IDockContent content) { }

            public override GraphicsPath GetOutline(int index)
            {
                var path = new GraphicsPath();
                var rects = TabRectangles();
                if (index >= 0 && index < rects.Length)
                    path.AddRectangle(RectangleToScreen(rects[index]));
                path.AddRectangle(DockPane.RectangleToScreen(DockPane.ClientRectangle));
                return path;
            }

            protected override void OnRefreshChanges() => Invalidate();

            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.Clear(SystemColors.Control);
                var rects = TabRectangles();
                for (var i = 0; i < rects.Length; i++)
                {
                    var content = Tabs[i].Content;
                    var r = rects[i];
                    var active = content == DockPane.ActiveContent;
                    var back = active ? (DockPane.IsActivated ? SystemColors.ActiveCaption : SystemColors.Window) : SystemColors.Control;
                    var fore = active && DockPane.IsActivated ? SystemColors.ActiveCaptionText : SystemColors.ControlText;
                    using (var brush = new SolidBrush(back))
                        e.Graphics.FillRectangle(brush, r);
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);

                    var textRect = new Rectangle(r.X + TextPad, r.Y, r.Width - 2 * TextPad - (IsDocument ? CloseSize + TextPad : 0), r.Height);
                    TextRenderer.DrawText(e.Graphics, TabText(content), Font, textRect, fore,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
                    if (IsDocument && content.DockHandler.CloseButtonVisible)
                        DrawCross(e.Graphics, CloseRectangle(r), fore);
                }
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                if (!IsDocument || e.Button != MouseButtons.Left)
                    return;

                var index = HitTest(e.Location);
                if (index >= 0 && Tabs[index].Content.DockHandler.CloseButtonVisible && CloseRectangle(TabRectangles()[index]).Contains(e.Location))
                    TryCloseTab(index);
            }
        }
        #endregion

        #region Auto-hide
        /// <summary>
        /// The strips along the panel edges holding one tab per auto-hidden content.
        /// </summary>
        class PlainAutoHideStrip : AutoHideStripBase
        {
            const int TabPad = 6;
            const int TabGap = 4;

            static readonly DockState[] States = [DockState.DockLeftAutoHide, DockState.DockRightAutoHide, DockState.DockTopAutoHide, DockState.DockBottomAutoHide];

            public PlainAutoHideStrip(DockPanel panel) : base(panel)
            {
                SetStyle(ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                BackColor = SystemColors.Control;
            }

            protected override int MeasureHeight() => Font.Height + 8;

            List<(Tab Tab, Rectangle Bounds, bool Vertical)> TabRectangles()
            {
                var list = new List<(Tab, Rectangle, bool)>();
                foreach (var state in States)
                {
                    var strip = GetTabStripRectangle(state);
                    var vertical = state == DockState.DockLeftAutoHide || state == DockState.DockRightAutoHide;
                    var offset = 0;
                    foreach (Pane pane in GetPanes(state))
                    {
                        foreach (Tab tab in pane.AutoHideTabs)
                        {
                            var length = TextRenderer.MeasureText(TabText(tab.Content), Font).Width + 2 * TabPad;
                            var bounds = vertical
                                ? new Rectangle(strip.X, strip.Y + offset, strip.Width, length)
                                : new Rectangle(strip.X + offset, strip.Y, length, strip.Height);
                            list.Add((tab, bounds, vertical));
                            offset += length + TabGap;
                        }
                        offset += TabGap;
                    }
                }
                return list;
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                foreach (var entry in TabRectangles())
                    if (entry.Tab == tab)
                        return entry.Bounds;
                return Rectangle.Empty;
            }

            protected override IDockContent HitTest(Point point)
            {
                foreach (var entry in TabRectangles())
                    if (entry.Bounds.Contains(point))
                        return entry.Tab.Content;
                return null;
            }

            protected override void OnRefreshChanges() => Invalidate();

            protected override void OnLayout(LayoutEventArgs levent)
            {
                base.OnLayout(levent);
                KeepBehindWindows();
                Invalidate();
            }

            protected override void OnParentChanged(EventArgs e)
            {
                base.OnParentChanged(e);
                if (Parent != null)
                    Parent.Layout += (sender, args) => KeepBehindWindows();
            }

            /// <summary>
            /// The strip spans the whole panel and relies on its Region to leave the middle free.
            /// Where a Region does not cut a child window (Mono), the strip would hide the docked
            /// windows, so it is kept behind them; they never cover the edges the tabs are on.
            /// </summary>
            void KeepBehindWindows()
            {
                if (Parent != null && Parent.Controls.GetChildIndex(this) != Parent.Controls.Count - 1)
                    SendToBack();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.Clear(BackColor);
                using var vertical = new StringFormat(StringFormatFlags.DirectionVertical | StringFormatFlags.NoWrap) { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                using var horizontal = new StringFormat(StringFormatFlags.NoWrap) { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                foreach (var (tab, bounds, isVertical) in TabRectangles())
                {
                    var active = DockPanel.ActiveAutoHideContent == tab.Content;
                    using (var brush = new SolidBrush(active ? SystemColors.Window : SystemColors.ControlLight))
                        e.Graphics.FillRectangle(brush, bounds);
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                    using var textBrush = new SolidBrush(SystemColors.ControlText);
                    e.Graphics.DrawString(TabText(tab.Content), Font, textBrush, bounds, isVertical ? vertical : horizontal);
                }
            }
        }

        /// <summary>
        /// The window an auto-hidden content slides out in. The splitter is put on the side that
        /// faces the rest of the panel; only the active pane is placed in view.
        /// </summary>
        class PlainAutoHideWindow : DockPanel.AutoHideWindowControl
        {
            public PlainAutoHideWindow(DockPanel panel) : base(panel) { }

            protected override void OnLayout(LayoutEventArgs levent)
            {
                m_splitter.Dock = DockState switch
                {
                    DockState.DockLeftAutoHide => DockStyle.Right,
                    DockState.DockRightAutoHide => DockStyle.Left,
                    DockState.DockTopAutoHide => DockStyle.Bottom,
                    DockState.DockBottomAutoHide => DockStyle.Top,
                    _ => DockStyle.None,
                };

                var shown = DisplayingRectangle;
                var hidden = new Rectangle(-shown.Width, shown.Y, shown.Width, shown.Height);
                foreach (Control control in Controls)
                {
                    if (control is DockPane pane)
                        pane.Bounds = pane == ActivePane ? shown : hidden;
                }
                base.OnLayout(levent);
            }
        }
        #endregion

        #region Windows and splitters
        class PlainDockWindow : DockWindow
        {
            public PlainDockWindow(DockPanel dockPanel, DockState dockState) : base(dockPanel, dockState) { }
        }

        /// <summary>
        /// Splitter of a dock window or an auto-hide window; dragging it resizes its host.
        /// </summary>
        class PlainSplitter : SplitterBase
        {
            readonly ISplitterHost host;

            public PlainSplitter(ISplitterHost host)
            {
                this.host = host;
                BackColor = SystemColors.Control;
            }

            protected override int SplitterSize => host.DockPanel.Theme.Measures.SplitterSize;

            protected override void StartDrag()
            {
                if (host is ISplitterDragSource source && Parent != null)
                    host.DockPanel.BeginDrag(source, Parent.RectangleToScreen(Bounds));
            }
        }
        #endregion

        #region Drag-and-drop docking
        /// <summary>
        /// The five-way target shown over a pane while a window is dragged.
        /// </summary>
        class PlainPaneIndicator : Control, DockPanel.IPaneIndicator
        {
            const int Cell = 24;

            public PlainPaneIndicator()
            {
                Size = new Size(Cell * 3, Cell * 3);
                Region = new Region(DisplayingGraphicsPath);
                BackColor = SystemColors.ControlDark;
            }

            public DockStyle Status { get; set; } = DockStyle.None;

            public GraphicsPath DisplayingGraphicsPath
            {
                get
                {
                    var path = new GraphicsPath();
                    path.AddRectangle(new Rectangle(Cell, 0, Cell, Cell * 3));
                    path.AddRectangle(new Rectangle(0, Cell, Cell * 3, Cell));
                    path.FillMode = FillMode.Winding;
                    return path;
                }
            }

            public DockStyle HitTest(Point pt)
            {
                if (!Visible)
                    return DockStyle.None;
                var p = PointToClient(pt);
                var (column, row) = (p.X / Cell, p.Y / Cell);
                if (p.X < 0 || p.Y < 0)
                    return DockStyle.None;
                return (column, row) switch
                {
                    (1, 0) => DockStyle.Top,
                    (0, 1) => DockStyle.Left,
                    (1, 1) => DockStyle.Fill,
                    (2, 1) => DockStyle.Right,
                    (1, 2) => DockStyle.Bottom,
                    _ => DockStyle.None,
                };
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                foreach (var (style, cell) in new[] { (DockStyle.Top, new Point(1, 0)), (DockStyle.Left, new Point(0, 1)), (DockStyle.Fill, new Point(1, 1)), (DockStyle.Right, new Point(2, 1)), (DockStyle.Bottom, new Point(1, 2)) })
                {
                    var r = new Rectangle(cell.X * Cell + 2, cell.Y * Cell + 2, Cell - 4, Cell - 4);
                    e.Graphics.FillRectangle(style == Status ? SystemBrushes.Highlight : SystemBrushes.Window, r);
                    e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, r);
                }
            }
        }

        /// <summary>
        /// The target shown at one edge of the dock panel while a window is dragged.
        /// </summary>
        class PlainPanelIndicator : Control, DockPanel.IPanelIndicator
        {
            readonly DockStyle dockStyle;
            DockStyle status = DockStyle.None;

            public PlainPanelIndicator(DockStyle dockStyle)
            {
                this.dockStyle = dockStyle;
                // The size is fixed at 24 by 24 pixels, where the VS themes size their panel
                // indicators from the images they draw.
                Size = new Size(24, 24);
                BackColor = SystemColors.Window;
            }

            public DockStyle Status
            {
                get => status;
                set
                {
                    status = value == dockStyle ? value : DockStyle.None;
                    BackColor = status == DockStyle.None ? SystemColors.Window : SystemColors.Highlight;
                }
            }

            public DockStyle HitTest(Point pt) => Visible && ClientRectangle.Contains(PointToClient(pt)) ? dockStyle : DockStyle.None;

            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, 0, 0, Width - 1, Height - 1);
            }
        }

        /// <summary>
        /// Marks where a dragged window would be docked: a translucent borderless form over the
        /// target area.
        /// </summary>
        class PlainDockOutline : DockOutlineBase
        {
            readonly Form form = new()
            {
                FormBorderStyle = FormBorderStyle.None,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.Manual,
                BackColor = SystemColors.Highlight,
                Opacity = 0.5,
                TopMost = true,
            };

            protected override void OnShow()
            {
                Rectangle rect;
                if (DockTo == null)
                {
                    rect = FloatWindowBounds;
                }
                else
                {
                    rect = DockTo.RectangleToScreen(DockTo.ClientRectangle);
                    if (DockTo is DockPane && Dock == DockStyle.Fill)
                    {
                        // Joining a pane as another tab covers the whole pane.
                    }
                    else if (Dock == DockStyle.Left)
                        rect.Width /= 2;
                    else if (Dock == DockStyle.Right)
                    {
                        rect.X += rect.Width / 2;
                        rect.Width /= 2;
                    }
                    else if (Dock == DockStyle.Top)
                        rect.Height /= 2;
                    else if (Dock == DockStyle.Bottom)
                    {
                        rect.Y += rect.Height / 2;
                        rect.Height /= 2;
                    }
                }

                if (rect.IsEmpty)
                {
                    form.Hide();
                    return;
                }
                form.Bounds = rect;
                if (!form.Visible)
                    form.Show();
            }

            protected override void OnClose()
            {
                form.Hide();
            }
        }
        #endregion
    }
}
