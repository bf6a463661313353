/*
 * Paints the conveyor layout onto an off-screen canvas bitmap that drawPanel1 shows. Every
 * background paint runs Draw. When Redraw is set, Draw sizes the canvas to fit every control,
 * fills it and draws the grid, then DrawInterlocks draws the section-to-section and
 * section-to-device link lines with their channel labels. After that every control draws itself on
 * top, followed by a faint preview of a control being dragged and the channel name of a link still
 * being started. Redraw is cleared only at the end, so DrawInterlocks must run before that.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using MelsaVio.Ladder;

namespace MelsaVio
{
    public partial class ConveyorLayoutEditor
    {
        #region Static Fields
        // Colors
        public static readonly Size DEFAULT_CELL_SIZE = new(140, 110);
        /// <summary>
        /// One pen is shared by every link line, and its start and end caps are set again before
        /// each line is drawn.
        /// </summary>
        private static Pen interlockLinePen = new(Color.Red, 2);

        private static AdjustableArrowCap interlockArrow = new(5, 5);
        /// <summary>
        /// Fills the channel labels, which are drawn over a black copy shifted one pixel right and
        /// down so they stand out from the line.
        /// </summary>
        private static Brush interlockIndexBrush = new SolidBrush(Color.Magenta);
        private static Brush interlockIndexOutlineBrush = new SolidBrush(Color.Black);
        /// <summary>
        /// Base font for the channel labels; its size is multiplied by Scale and then increased by
        /// 4.
        /// </summary>
        private static Font originalFont = SystemFonts.DialogFont;

        /// <summary>
        /// Also used to clear small boxes under the channel labels so that grid lines do not run
        /// through the text.
        /// </summary>
        public static Brush GridSpaceBrush = new SolidBrush(Color.White);
        public static Pen GridLinePen = new Pen(Color.LightGray);
        public static Brush SelectionBrush = Brushes.Yellow;

        /// <summary>
        /// Grid spacing in pixels, shared by every editor through the static GridResolution
        /// property; a value of 0 or less turns off the grid and snapping.
        /// </summary>
        private static int gridResolution = 10;
        #endregion

        /// <summary>
        /// Counts the links already drawn for each pair of section name and remote device during
        /// one DrawInterlocks pass, so that later links between the same pair are offset to the
        /// side.
        /// </summary>
        private Dictionary<(string, RemoteDevice), int> RemoteInterlockCounts = new Dictionary<(string, RemoteDevice), int>();
        /// <summary>
        /// Counts the links already drawn for each sorted pair of section names during one
        /// DrawInterlocks pass; the count chooses the side offset of the next parallel line.
        /// </summary>
        private Dictionary<(string, string), int> InterlockCounts = new Dictionary<(string, string), int>();

        #region Draw
        #region Drawing Methods
        /// <summary>
        /// Left empty on purpose, so that all painting goes through OnPaintBackground and Draw.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // empty so OnPaintBackground is only called
        }

        /// <summary>
        /// Runs the whole layout draw on each background paint. Most of the work is done only when
        /// Redraw is set.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Draw();
        }
        /// <summary>
        /// Redraws the grid when <see cref="Redraw"/> is set, then draws the interlocks and all elements
        /// of <see cref="AllControls"/> onto the canvas.
        /// </summary>
        public void Draw()
        {
            // A full repaint of the grid is done only when something marked the layout dirty;
            // otherwise the previous grid stays on the canvas.
            if (Redraw)
            {
                // The canvas spans the largest control X and Y plus the client size. Example:
                // controls at (300,200) and (50,400) with a 456x374 client give 756x774.
                Size size = Size.Empty;
                foreach (ConveyorLayoutControl ctrl in AllControls)
                {
                    if (ctrl.Location.X > size.Width)
                        size.Width = ctrl.Location.X;
                    if (ctrl.Location.Y > size.Height)
                        size.Height = ctrl.Location.Y;
                }
                size += ClientSize;
                // The bitmap is replaced only when the needed size changes, and canvasGraphics has
                // to be fetched again because the old Graphics belongs to the old bitmap.
                if (size != drawPanel1.Canvas.Size)
                {
                    drawPanel1.Canvas = new Bitmap(size.Width, size.Height);
                    canvasGraphics = drawPanel1.CanvasGraphics;
                }
                // Wipes the whole canvas first, which removes old control images and link lines
                // before they are drawn again.
                canvasGraphics.FillRectangle(GridSpaceBrush, new Rectangle(0, 0, drawPanel1.Canvas.Width, drawPanel1.Canvas.Height));
                // The loops use <=, so a line is also drawn on the far edge when the canvas size
                // is a multiple of the spacing.
                if (GridResolution > 0)
                {
                    // vertical lines
                    for (int i = 0; i <= drawPanel1.Canvas.Width; i += GridResolution)
                    {
                        canvasGraphics.DrawLine(GridLinePen, new Point(i, 0), new Point(i, drawPanel1.Canvas.Height));
                    }
                    // horizontal lines
                    for (int i = 0; i <= drawPanel1.Canvas.Height; i += GridResolution)
                    {
                        canvasGraphics.DrawLine(GridLinePen, new Point(0, i), new Point(drawPanel1.Canvas.Width, i));
                    }
                }
            }

            bool drawBounds = false;
            // A drag preview is drawn only in Drag mode and only while the selected control is
            // marked for redraw.
            if (LayoutEditMode == LayoutMode.Drag && SelectedControl != null && SelectedControl.Redraw)
            {
                drawBounds = true;
            }

            // Draws links under the controls so that the controls cover the ends of the lines.
            // DrawInterlocks does nothing when Redraw is false.
            DrawInterlocks(canvasGraphics); // redraw all channel layouts

            // draw components
            foreach (InstanceControl instance in instanceControls.Values)
            {
                instance.InterlockLayoutDrawControl(canvasGraphics);
            }
            foreach (RemoteDeviceControl remote in remoteDeviceControls.Values)
            {
                remote.InterlockLayoutDrawControl(canvasGraphics);
            }

            // Recomputes the drop point the same way drawPanel1_MouseUp does, so the preview sits
            // where the control will land.
            if (drawBounds && SelectedControl != null)
            {
                // lastMousePosition is in screen coordinates, so it is first turned into panel
                // coordinates, and then the grab offset recorded on mouse down is subtracted.
                Point location = drawPanel1.PointToClient(lastMousePosition) - new Size(mouseDragOffset);
                if (GridResolution > 0)
                {
                    // Snaps by removing the remainder. With grid 10, (137,64) becomes (130,60). A
                    // negative coordinate such as -7 snaps toward zero, to 0.
                    location.X -= location.X % GridResolution;
                    location.Y -= location.Y % GridResolution;
                }
                // No preview is drawn while the pointer has not moved the control off its current
                // grid cell; the 0.5 factor draws it faintly.
                if (SelectedControl.Location != location)
                    SelectedControl.InterlockLayoutDrawControl(canvasGraphics, location, 0.5f);
            }

            // While a link is half made, the name of its start channel is written in large letters
            // centered on the start control.
            if (_interlockSelection != null)
            {
                StringFormat format = new StringFormat()
                {
                    Alignment = StringAlignment.Center
                };
                string channelString = "";
                // Turns the pending start channel into its short label; any value not listed
                // leaves the text empty.
                switch (interlockChannel1)
                {
                    case InterlockChannel.UP:
                        channelString = "UP"; break;
                    case InterlockChannel.DN:
                        channelString = "DN"; break;
                    case InterlockChannel.LF:
                        channelString = "LF"; break;
                    case InterlockChannel.RT:
                        channelString = "RT"; break;
                    case InterlockChannel.A0:
                        channelString = "A0"; break;
                    case InterlockChannel.A1:
                        channelString = "A1"; break;
                    case InterlockChannel.A2:
                        channelString = "A2"; break;
                    case InterlockChannel.A3:
                        channelString = "A3"; break;
                    case InterlockChannel.A4:
                        channelString = "A4"; break;
                    case InterlockChannel.A5:
                        channelString = "A5"; break;
                    case InterlockChannel.A6:
                        channelString = "A6"; break;
                    case InterlockChannel.A7:
                        channelString = "A7"; break;
                    case InterlockChannel.A8:
                        channelString = "A8"; break;
                    case InterlockChannel.A9:
                        channelString = "A9"; break;
                }
                // Draws a larger black copy and then a smaller copy in the selection color on top
                // of it, which gives the label a dark outline.
                canvasGraphics.DrawString(channelString, new Font(SystemFonts.DialogFont.FontFamily, 38 * Scale, FontStyle.Bold),
                    Brushes.Black, _interlockSelection.Bound, format);
                canvasGraphics.DrawString(channelString, new Font(SystemFonts.DialogFont.FontFamily, 35 * Scale, FontStyle.Bold),
                    SelectionBrush, _interlockSelection.Bound, format);
            }

            // Clearing the flag here means DrawInterlocks and the grid repaint are skipped on the
            // next paint unless something sets Redraw again.
            Redraw = false;
            // The canvas bitmap changed, so the panel must repaint to show it.
            drawPanel1.Invalidate();
        }

        /// <summary>
        /// Draws every link between sections, and then between sections and remote devices. Each
        /// link whose ends both have a control on the layout gets a line from near one control's
        /// edge to near the other's, with an arrow cap where a channel is UP or DN and the channel
        /// name written at each end. When several links join the same pair, each next one is pushed
        /// further to one side, alternating between the two sides.
        /// </summary>
        public void DrawInterlocks(Graphics g)
        {
            // Link lines are drawn only during a full redraw, right after the grid has cleared the
            // canvas; otherwise they would be drawn again on top of themselves.
            if (!Redraw) return;

            // Counts start over on every pass, so the side offsets depend only on the order of
            // links in the library.
            InterlockCounts.Clear();

            foreach (Interlock interlock in instanceLibrary.Interlocks)
            {
                // The two ends are put in name order, with each channel kept with its own end, so
                // that the same pair of sections always gives the same count key whichever end was
                // stored first.
                string name1, name2;
                int index1, index2;

                // sort interlocks by name
                if (interlock.Name1.CompareTo(interlock.Name2) >= 1)
                {
                    name1 = interlock.Name2;
                    index1 = interlock.Channel2;
                }
                else
                {
                    name1 = interlock.Name1;
                    index1 = interlock.Channel1;
                }
                if (interlock.Name1.CompareTo(interlock.Name2) >= 1)
                {
                    name2 = interlock.Name1;
                    index2 = interlock.Channel1;
                }
                else
                {
                    name2 = interlock.Name2;
                    index2 = interlock.Channel2;
                }
                // Links whose sections have no control on the layout are skipped.
                if (instanceControls.TryGetValue(name1, out InstanceControl control1) && instanceControls.TryGetValue(name2, out InstanceControl control2))
                {
                    ConveyorLayoutControl sourceBounds = control1;

                    // Counts stored under either key order are added together. totalCount is how
                    // many links between this pair were drawn earlier in this pass.
                    InterlockCounts.TryGetValue((name1, name2), out int count1);
                    InterlockCounts.TryGetValue((name2, name1), out int count2);
                    int totalCount = count1 + count2;

                    // The label margin is one font height wide and half a font height tall; it
                    // pushes the line end out past the control's edge.
                    SizeF fontSize = new SizeF(FontHeight, FontHeight / 2);
                    SizeF rectSize = new SizeF(sourceBounds.Bound.Size.Width / 2, sourceBounds.Bound.Size.Height / 2);
                    // The direction from the first control's center to the second's decides which
                    // edge of the first control the line leaves through.
                    Vector2 v = new Vector2(control2.Center.X - sourceBounds.Center.X, control2.Center.Y - sourceBounds.Center.Y);
                    Vector2 offset;
                    // When the direction is steeper than the bound's height/width ratio, the line
                    // crosses the top or bottom edge and the vertical distance is fixed. Otherwise
                    // it crosses a side and the horizontal distance is fixed. For a 140x110 bound
                    // the ratio is about 0.79.
                    if (Math.Abs(v.Slope) > Math.Abs((float)sourceBounds.Bound.Height / (float)sourceBounds.Bound.Width))
                    {
                        offset = new Vector2((rectSize.Height + fontSize.Height) / v.Slope, rectSize.Height + fontSize.Height);
                    }
                    else
                    {
                        offset = new Vector2(rectSize.Width + fontSize.Width, (rectSize.Height + fontSize.Height) * v.Slope);
                    }
                    // Only the length of that edge-crossing vector is kept, and it is laid along
                    // the true direction, so point1 sits on the line between the two centers.
                    offset = offset.Distance * v.Norm;
                    PointF point1 = new PointF(sourceBounds.Center.X + offset.X, sourceBounds.Center.Y + offset.Y);
                    // The same distance is used back from the second control's center. That
                    // distance comes from the first control's bound, so both ends have the same
                    // gap.
                    offset *= -1;
                    PointF point2 = new PointF(control2.Center.X + offset.X, control2.Center.Y + offset.Y);
                    string index1String = ((FileIndex)index1).ToString();
                    string index2String = ((FileIndex)index2).ToString();

                    // draw line

                    if (index1 == (byte)InterlockChannel.UP || index2 == (byte)InterlockChannel.DN)
                    {
                        // An arrow is put at the start when the first end is UP or the second end
                        // is DN, and at the end in the mirrored case, so the arrow always shows
                        // the same direction between the two channels.
                        interlockLinePen.CustomStartCap = interlockArrow;
                    }
                    else
                    {
                        interlockLinePen.StartCap = LineCap.NoAnchor;
                    }
                    if (index2 == (byte)InterlockChannel.UP || index1 == (byte)InterlockChannel.DN)
                    {
                        interlockLinePen.CustomEndCap = interlockArrow;
                    }
                    else
                    {
                        interlockLinePen.EndCap = LineCap.NoAnchor;
                    }
                    // Side offset of this link. A count of 0 gives 0, 1 gives -2 font heights, 2
                    // gives +2, 3 gives -4, so parallel links spread out on alternating sides.
                    int yOffset = ((totalCount + 1) / 2) * (FontHeight * 2) * (totalCount % 2 == 0 ? 1 : -1);
                    Vector2 norm = new Vector2(point2.X - point1.X, point2.Y - point1.Y).Norm;
                    // The line ends are moved 22 pixels (twice this vector) inward from the label
                    // points, and the labels 11 pixels inward, so the text and the line do not
                    // overlap.
                    Vector2 offset1 = norm * 11;
                    // Perpendicular to the line, scaled by the side offset. Its Y part is divided
                    // by 1.5 wherever it is used, so the spread is smaller vertically.
                    Vector2 yOffset1 = new Vector2(norm.Y, -norm.X) * yOffset;
                    PointF point1Line = new PointF(
                        point1.X + offset1.X * 2 + yOffset1.X,
                        point1.Y + offset1.Y * 2 + yOffset1.Y / 1.5f);
                    PointF point2Line = new PointF(
                        point2.X - offset1.X * 2 + yOffset1.X,
                        point2.Y - offset1.Y * 2 + yOffset1.Y / 1.5f);
                    // The label points are moved back by the margin, giving the top-left corners
                    // of the label boxes.
                    point1 = new PointF(
                        point1.X - fontSize.Width + yOffset1.X + offset1.X,
                        point1.Y - fontSize.Height + yOffset1.Y / 1.5f + offset1.Y);
                    point2 = new PointF(
                        point2.X - fontSize.Width + yOffset1.X - offset1.X,
                        point2.Y - fontSize.Height + yOffset1.Y / 1.5f - offset1.Y);
                    // The boxes are two font heights wide and one tall, wiped to the background
                    // color before the line and text are drawn over them.
                    g.FillRectangle(GridSpaceBrush, new RectangleF(point1, new SizeF(FontHeight * 2, FontHeight)));
                    g.FillRectangle(GridSpaceBrush, new RectangleF(point2, new SizeF(FontHeight * 2, FontHeight)));
                    g.DrawLine(interlockLinePen, point1Line, point2Line);
                    // A black copy is drawn 1 pixel right and 1 pixel down from the magenta copy
                    // that follows, as an outline for the text.
                    g.DrawString(index1String, new Font(originalFont.FontFamily, originalFont.Size * Scale + 4),
                        interlockIndexOutlineBrush, point1 - new Size(-1, 3));
                    g.DrawString(index1String, new Font(originalFont.FontFamily, originalFont.Size * Scale + 4),
                        interlockIndexBrush, point1 - new Size(0, 4));
                    g.DrawString(index2String, new Font(originalFont.FontFamily, originalFont.Size * Scale + 4),
                        interlockIndexOutlineBrush, point2 - new Size(-1, 3));
                    g.DrawString(index2String, new Font(originalFont.FontFamily, originalFont.Size * Scale + 4),
                        interlockIndexBrush, point2 - new Size(0, 4));

                    // The count is always stored under the sorted key, so the reversed lookup
                    // above finds nothing from this pass.
                    InterlockCounts[(name1, name2)] = count1 + 1;
                }
            }

            // Links to remote devices use the same geometry, with the section as the first end and
            // the device as the second.
            RemoteInterlockCounts.Clear();
            foreach (RemoteInterlock remoteInterlock in instanceLibrary.RemoteInterlocks)
            {
                // The link is drawn only when its section has a control and its device object has
                // a control in the layout.
                if (instanceControls.TryGetValue(remoteInterlock.LadderInstance.Name, out InstanceControl instance) &&
                    remoteDeviceControls.TryGetValue(remoteInterlock.RemoteDevice, out RemoteDeviceControl remote))
                {
                    // Counted per section name and device, no matter which channels are used, so
                    // several links to one device fan out.
                    RemoteInterlockCounts.TryGetValue((remoteInterlock.LadderInstance.Name, remoteInterlock.RemoteDevice), out int count);

                    SizeF fontSize = new SizeF(FontHeight, FontHeight / 2);
                    SizeF rectSize = new SizeF(instance.Bound.Size.Width / 2, instance.Bound.Size.Height / 2);
                    Vector2 v = new Vector2(remote.Center.X - instance.Center.X, remote.Center.Y - instance.Center.Y);
                    Vector2 offset;
                    if (Math.Abs(v.Slope) > Math.Abs((float)instance.Bound.Height / (float)instance.Bound.Width))
                    {
                        offset = new Vector2((rectSize.Height + fontSize.Height) / v.Slope, rectSize.Height + fontSize.Height);
                    }
                    else
                    {
                        offset = new Vector2(rectSize.Width + fontSize.Width, (rectSize.Height + fontSize.Height) * v.Slope);
                    }
                    offset = offset.Distance * v.Norm;
                    PointF point1 = new PointF(instance.Center.X + offset.X, instance.Center.Y + offset.Y);
                    offset *= -1;
                    PointF point2 = new PointF(remote.Center.X + offset.X, remote.Center.Y + offset.Y);
                    string index1String = ((FileIndex)remoteInterlock.ChannelLocal).ToString();
                    string index2String = ((FileIndex)remoteInterlock.ChannelRemote).ToString();

                    // draw line

                    if (remoteInterlock.ChannelLocal == (byte)InterlockChannel.UP || remoteInterlock.ChannelRemote == (byte)InterlockChannel.DN)
                    {
                        interlockLinePen.CustomStartCap = interlockArrow;
                    }
                    else
                    {
                        interlockLinePen.StartCap = LineCap.NoAnchor;
                    }
                    if (remoteInterlock.ChannelRemote == (byte)InterlockChannel.UP || remoteInterlock.ChannelLocal == (byte)InterlockChannel.DN)
                    {
                        interlockLinePen.CustomEndCap = interlockArrow;
                    }
                    else
                    {
                        interlockLinePen.EndCap = LineCap.NoAnchor;
                    }
                    // Same side-offset rule as for section links, but it uses this pair's count
                    // alone.
                    int yOffset = ((count + 1) / 2) * (FontHeight * 2) * (count % 2 == 0 ? 1 : -1);
                    Vector2 norm = new Vector2(point2.X - point1.X, point2.Y - point1.Y).Norm;
                    Vector2 offset1 = norm * 11;
                    Vector2 yOffset1 = new Vector2(norm.Y, -norm.X) * yOffset;
                    PointF point1Line = new PointF(
                        point1.X + offset1.X * 2 + yOffset1.X,
                        point1.Y + offset1.Y * 2 + yOffset1.Y / 1.5f);
                    PointF point2Line = new PointF(
                        point2.X - offset1.X * 2 + yOffset1.X,
                        point2.Y - offset1.Y * 2 + yOffset1.Y / 1.5f);
                    point1 = new PointF(
                        point1.X - fontSize.Width + yOffset1.X + offset1.X,
                        point1.Y - fontSize.Height + yOffset1.Y / 1.5f + offset1.Y);
                    point2 = new PointF(
                        point2.X - fontSize.Width + yOffset1.X - offset1.X,
                        point2.Y - fontSize.Height + yOffset1.Y / 1.5f - offset1.Y);
                    g.FillRectangle(GridSpaceBrush, new RectangleF(point1, new SizeF(FontHeight * 2, FontHeight)));
                    g.FillRectangle(GridSpaceBrush, new RectangleF(point2, new SizeF(FontHeight * 2, FontHeight)));
                    g.DrawLine(interlockLinePen, point1Line, point2Line);
                    g.DrawString(index1String, new Font(originalFont.FontFamily, originalFont.Size * Scale + 4),
                        interlockIndexOutlineBrush, point1 - new Size(-1, 3));
                    g.DrawString(index1String, new Font(originalFont.FontFamily, originalFont.Size * Scale + 4),
                        interlockIndexBrush, point1 - new Size(0, 4));
                    g.DrawString(index2String, new Font(originalFont.FontFamily, originalFont.Size * Scale + 4),
                        interlockIndexOutlineBrush, point2 - new Size(-1, 3));
                    g.DrawString(index2String, new Font(originalFont.FontFamily, originalFont.Size * Scale + 4),
                        interlockIndexBrush, point2 - new Size(0, 4));

                    // Records this link so the next link to the same section and device is drawn
                    // with a larger offset.
                    RemoteInterlockCounts[(remoteInterlock.LadderInstance.Name, remoteInterlock.RemoteDevice)] = count + 1;
                }
            }
        }
        #endregion
        #endregion
    }
}
