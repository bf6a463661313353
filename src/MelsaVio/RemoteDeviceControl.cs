/*
 * Draws a remote device as a tile on the conveyor layout editor, with a tinted background,
 * protocol and MAC ID text, and status and activity LEDs. The tile's location lives in
 * RemoteDevice.Position, packed as X in the high 16 bits and Y in the low 16 bits, so every
 * Location get and set goes through that field. Bindings on MacID and Protocol set Redraw, which
 * the single-argument InterlockLayoutDrawControl checks before repainting the tile, and Dispose
 * clears those bindings.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using MelsaVio.ViewModel;
using MelsaVio.Ladder;
using MelsaVio.Properties;

namespace MelsaVio
{
    public class RemoteDeviceControl : ConveyorLayoutControl, IDisposable
    {
        private Image backImage;
        [Browsable(false)]
        public RemoteDevice RemoteDevice { get; set; }
        [Browsable(false)]
        public override Size DEFAULT_CONTROL_SIZE => new(120, 90);
        [Browsable(false)]
        public override Point Location
        {
            // A Position of 0x00140032 unpacks to (20, 50); Y is masked, so it is never negative.
            get => new(RemoteDevice.Position >> 16, RemoteDevice.Position & 0x0000FFFF);
            set
            {
                // A negative coordinate is never stored. Instead, every other device control is
                // shifted by the overshoot and this one lands at 0 on that axis: setting (-20, 30)
                // moves the others right by 20 and places this control at (0, 30).
                if (value.X < 0 || value.Y < 0)
                {
                    Size offset = Size.Empty;
                    if (value.X < 0)
                    {
                        offset.Width = Math.Abs(value.X);
                    }
                    if (value.Y < 0)
                    {
                        offset.Height = Math.Abs(value.Y);
                    }
                    foreach (var ctrl in ConveyorLayout.remoteDeviceControls.Values)
                    {
                        if (ctrl != this)
                        {
                            // The other controls start non-negative and only move right or down,
                            // so this nested setter call never re-enters the shifting branch.
                            ctrl.Location += offset;
                        }
                    }
                    value += offset;
                }
                // Packs the point, so (0, 30) becomes 30; only a changed value marks the file for
                // saving and triggers repainting.
                int newPosition = (value.X << 16) | value.Y;
                if (RemoteDevice.Position != newPosition)
                {
                    FileManager.SaveRequired = true;
                    InvalidateParentForm();
                    Redraw = true;
                }
                Bound = new Rectangle(value, new Size(ScaledControlSize.Width, ScaledControlSize.Height));

                RemoteDevice.Position = newPosition;
            }
        }
        [Browsable(false)]
        public override ContextMenuStrip ContextMenu { get; set; }
        [Browsable(false)]
        public LED StatusLED => statusLED;
        private readonly LED statusLED = new();
        [Browsable(false)]
        public LED ActivityLED => activityLED;
        private readonly LED activityLED = new();
        [Browsable(false)]
        public int ActivityTimeout { get; set; }
        private ViewModel.PropertyBindingList RemoteDeviceBindings { get; } = [];
        [SetsRequiredMembers]
        public RemoteDeviceControl(ConveyorLayoutEditor parent, RemoteDevice remoteDevice)
        {
            // Define the accessible interlock layout
            ConveyorLayout = parent;
            RemoteDevice = remoteDevice;
            Color panelColor = Color.DarkOliveGreen;
            // Tints the ladder-control bitmap olive green once; both draw methods reuse this
            // image.
            backImage = RecoloredBitmap.BlendColor(Resources.Ladder_Control, panelColor, 1.0f, 1.0f);

            Bound = new Rectangle(this.Location, new Size((int)(ScaledControlSize.Width * ConveyorLayout.Scale), (int)(ScaledControlSize.Height * ConveyorLayout.Scale)));
            statusLED.Size = new Size(12,12);
            statusLED.InactiveColor = Color.Gray;
            activityLED.Shape = LED.DrawShape.Square;
            activityLED.Size = new Size(12, 12);
            activityLED.InactiveColor = Color.Gray;
            activityLED.ActiveColor = Color.Orange;

            // Only X can be negative here, and only when Position itself is negative, since Y is
            // masked to 16 bits.
            if (this.Location.X < 0 || this.Location.Y < 0)
            {
                throw new Exception("negative coordinate reached. This shouldn't be possible");
            }
            ContextMenu = new RemoteDeviceContextMenu(parent.instanceLibrary, remoteDevice, false);
            Redraw = true;
            // A change to MacID or Protocol only flags a redraw; the next draw call does the
            // repainting.
            RemoteDeviceBindings.Add(RemoteDevice, nameof(RemoteDevice.MacID), (g) =>
            {
                Redraw = true;
            });
            RemoteDeviceBindings.Add(RemoteDevice, nameof(RemoteDevice.Protocol), (i) =>
            {
                Redraw = true;
            });
        }

        public string DisplayText
        {
            get
            {
                // Protocols other than the two listed give an empty first line; Smart3G with MAC
                // ID 5 shows "3G/OCTO" above "5".
                string proto = RemoteDevice.Protocol switch
                {
                    InterlockProtocol.Smart3G => "3G/OCTO",
                    InterlockProtocol.IntellECAT => "IntellECAT",
                    _ => "",
                };
                return $"{proto}\n{RemoteDevice.MacID}";
            }
        }
        public void InterlockLayoutDrawControl(Graphics g)
        {
            // The background, LED placement and text are redrawn only when flagged, but the
            // selection outline below is drawn on every call.
            if (Redraw)
            {
                g.DrawImage(backImage, new RectangleF(Location, ScaledControlSize));
                // The LEDs are placed 18 px up from the bottom, one at the left and one at the
                // right; at 120x90 their offsets are (5,72) and (102,72).
                statusLED.Location = Location + new Size(5, ScaledControlSize.Height - 18);
                activityLED.Location = Location + new Size(ScaledControlSize.Width - 18, ScaledControlSize.Height - 18);

                string text = DisplayText;
                // Apply the blackout border underneath.
                PointF textPosition = Location + new Size(5, (ScaledControlSize.Height / 2) - 18);
                g.DrawString(text, ScaledFont, Brushes.Black, new RectangleF(textPosition + new Size(1,1), new SizeF(ScaledControlSize.Width - 10, FontHeight * 3)), format);
                g.DrawString(text, ScaledFont, textBrush, new RectangleF(textPosition, new SizeF(ScaledControlSize.Width - 10, FontHeight * 3)), format);
            }
            // Only one outline is drawn, checked in this order: the interlock selection (when it
            // is also the last selected control), then the primary selection, then the
            // multi-selection.
            if (ConveyorLayout.InterlockSelection == this && ConveyorLayout.lastSelectedControl == this)
            {
                selectionPen.Color = ConveyorLayoutControl.colorInterlocking;
                // The rectangle is shifted by half the pen width and shrunk by the full width so a
                // centered pen stays inside the tile; a 4 px pen shifts by 2 and shrinks by 4.
                g.DrawRectangle(selectionPen, new Rectangle(Location + new Size((int)(selectionPen.Width / 2), (int)(selectionPen.Width / 2)), ScaledControlSize - new Size((int)selectionPen.Width, (int)selectionPen.Width)));
            }
            else if (ConveyorLayout.SelectedControl == this)
            {
                selectionPen.Color = ConveyorLayoutControl.colorSelected;
                g.DrawRectangle(selectionPen, new Rectangle(Location + new Size((int)(selectionPen.Width / 2), (int)(selectionPen.Width / 2)), ScaledControlSize - new Size((int)selectionPen.Width, (int)selectionPen.Width)));
            }
            else if (ConveyorLayout.multiSelection.Contains(this))
            {
                selectionPen.Color = ConveyorLayoutControl.colorSubSelected;
                g.DrawRectangle(selectionPen, new Rectangle(Location + new Size((int)(selectionPen.Width / 2), (int)(selectionPen.Width / 2)), ScaledControlSize - new Size((int)selectionPen.Width, (int)selectionPen.Width)));
            }
            Redraw = false;
        }
        /// <summary>
        /// This overload ignores Redraw and selection, draws at the given location, and leaves the
        /// stored position alone.
        /// </summary>
        public override void InterlockLayoutDrawControl(Graphics g, Point location, float opacity)
        {
            // Create a color matrix that sets the alpha channel
            System.Drawing.Imaging.ColorMatrix colorMatrix = new()
            {
                Matrix33 = opacity // Set the alpha value
            };

            // Create ImageAttributes and set the color matrix
            System.Drawing.Imaging.ImageAttributes imageAttributes = new();
            // The matrix starts as identity with Matrix33 set to the opacity, so only alpha is
            // scaled; an opacity of 0.5 draws the tile half transparent.
            imageAttributes.SetColorMatrix(colorMatrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

            g.DrawImage(backImage, new Rectangle(location, ScaledControlSize), 0, 0, backImage.Width, backImage.Height, GraphicsUnit.Pixel, imageAttributes);

            string text = DisplayText;
            // Apply the blackout border underneath.
            PointF textPosition = location + new Size(5, (ScaledControlSize.Height / 2) - 18);
            g.DrawString(text, ScaledFont, Brushes.Black, new RectangleF(textPosition + new Size(1, 1), new SizeF(ScaledControlSize.Width - 10, FontHeight * 3)), format);
            g.DrawString(text, ScaledFont, textBrush, new RectangleF(textPosition, new SizeF(ScaledControlSize.Width - 10, FontHeight * 3)), format);
        }

        public override void Dispose()
        {
            // Drops the MacID and Protocol bindings.
            RemoteDeviceBindings.Clear();
        }
    }
}
