/*
 * Draws one ladder instance as a tile on an interlock layout editor: a tinted background image,
 * the name with a black shadow, a selection outline, a running-status LED and an activity LED. The
 * tile's position is packed into the instance's Position integer, with X in the high 16 bits and Y
 * in the low 16, and the Location property converts between the two. The Redraw flag gates
 * repainting of the background and name, and setting it to true invalidates the editor. The
 * constructor subscribes to instance updates and to the device monitor, and Dispose removes both
 * handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using Device;
using Studio;
using Studio.Properties;

namespace Ladder
{
	public class InterlockComponent : IDisposable
	{
		/// <summary>
		/// This is the unscaled tile size. ScaledControlSize multiplies it by the layout's Scale.
		/// </summary>
		public static readonly Size DEFAULT_CONTROL_SIZE = new Size(100, 70);
		private static readonly Color colorSelected = Color.Lime;
		private static readonly Color colorSubSelected = Color.LightGreen;
		private static readonly Color colorInterlocking = Color.Magenta;

		private static Color ledMismatchColor = Color.Yellow;
		private static Color ledStoppedColor = Color.Gray;
		private static Color ledExceptionColor = Color.Red;
		private static Color ledRunningColor = Color.Lime;

		private Font originalFont = new Font(SystemFonts.DialogFont.FontFamily, 11, FontStyle.Bold);
		private StringFormat format = new StringFormat
		{
			Alignment = StringAlignment.Center
		};

		private Brush textBrush = new SolidBrush(Color.Yellow);
		private Brush interlockIndexBrush = new SolidBrush(Color.Magenta);
		private Pen selectionPen = new Pen(Color.Lime, 4f);
		private Image backImage;
		private LED statusLED = new LED();
		private LED activityLED = new LED();
		private volatile bool redraw = true;
		private InterlockLayoutEditor interlockLayout;

		#region Properties
		[Browsable(false)] public LadderInstance LadderInstance { get; set; }

		/// <summary>
		/// The editor is invalidated only when the flag actually changes.
		/// </summary>
		[Browsable(false)] public bool Redraw { get => redraw; set { if (redraw == value) return; redraw = value; InvalidateParentForm(); } }
		[Browsable(false)] public Font ScaledFont => new Font(originalFont.FontFamily, originalFont.Size * interlockLayout.Scale);
		[Browsable(false)] public Size ScaledControlSize => Size.Truncate(new SizeF(DEFAULT_CONTROL_SIZE.Width * interlockLayout.Scale, DEFAULT_CONTROL_SIZE.Height * interlockLayout.Scale));
		[Browsable(false)] public float FontHeight => originalFont.Height * interlockLayout.Scale;
		[Browsable(false)]
		public Point Location
		{
			// For example, Position 0x00320014 decodes to (50, 20). A position with the top bit
			// set decodes to a negative X, because >> on an int keeps the sign.
			get => new Point(LadderInstance.Position >> 16, LadderInstance.Position & 0xffff);
			set
			{
				//If any values are negative, we need to shift everything over to the right
				if (value.X < 0 || value.Y < 0)
				{
					// A negative coordinate moves every other tile right or down by its magnitude
					// and brings this tile to zero on that axis. For example, setting (-10, 5)
					// moves the other tiles by (10, 0) and this tile to (0, 5). Each moved tile
					// runs this same setter.
					Size offset = Size.Empty;
					if (value.X < 0) offset.Width = Math.Abs(value.X);
					if (value.Y < 0) offset.Height = Math.Abs(value.Y);

					foreach (InterlockComponent interlock in interlockLayout.interlockComponents.Values)
					{
						if (interlock != this) interlock.Location += offset;
					}
					value += offset;
				}
				// This packing reverses the getter. Coordinates above 65535 do not fit in their 16
				// bits.
				int result = (value.X << 16) | value.Y;
				// The save flag and repaint are raised only for a real move. Bound and Position
				// are written either way.
				if (LadderInstance.Position != result)
				{
					FileManager.SaveRequired = true;
					InvalidateParentForm();
					Redraw = true;
				}
				Bound = new Rectangle(value, new Size(ScaledControlSize.Width, ScaledControlSize.Height));
				LadderInstance.Position = result;
			}
		}
		[Browsable(false)] public Point Center { get { return new Point(Bound.Location.X + Bound.Size.Width / 2, Bound.Location.Y + Bound.Size.Height / 2); } }
		[Browsable(false)] public Rectangle Bound { get; private set; }
		[Browsable(false)] public ContextMenuStrip ContextMenu { get; set; }
		[Browsable(false)] public LED StatusLED => statusLED;
		[Browsable(false)] public LED ActivityLED => activityLED;
		[Browsable(false)] public int ActivityTimeout { get; set; }

		#endregion

		#region Constructors and Initializers
		public InterlockComponent(InterlockLayoutEditor parent, LadderInstance instance)
		{
			interlockLayout = parent;
			LadderInstance = instance;

			// The tint depends on the ladder's index in the library, which is the number of
			// ladders before it; it is then darkened by 20%. A ladder that is not found takes the
			// count of all ladders.
			Color c = parent.Project.LadderLibrary.Ladders.TakeWhile(x => x != instance.Ladder).Count().GetUniqueColor();
			c = ControlPaint.Dark(c, 0.2f);
			backImage = Resources.Ladder_Control.BlendColor(c);

			// The initial Bound is built from the stored packed position.
			Bound = new Rectangle(Location, new Size((int)(ScaledControlSize.Width * interlockLayout.Scale), (int)(ScaledControlSize.Height * interlockLayout.Scale)));

			statusLED.Size = new Size(12, 12);
			statusLED.InactiveColor = Color.Gray;

			activityLED.Shape = LED.DrawShape.Square;
			activityLED.Size = new Size(12, 12);
			activityLED.InactiveColor = Color.Gray;
			activityLED.ActiveColor = Color.Orange;

			// This throws if the stored position decodes to a negative coordinate.
			if (Location.X < 0 || Location.Y < 0)
			{
				throw new Exception("negative coordinate reached. This shouldn't be possible");
			}
			// The context menu is built for this instance. The false argument is passed to
			// InstanceContextMenu.
			ContextMenu = new InstanceContextMenu(parent.instanceLibrary, instance, false);

			// The handlers are attached last, after all drawing state is set up.
			Redraw = true;
			LadderInstance.InstanceUpdated += OnInstanceUpdated;
			Device.Monitor.PLCUpdated += OnRegistersChanged;
		}

		public void OnRegistersChanged(PLCUpdate update)
		{
			// The timeout is set to 1 only when the update touches this instance's scope. This
			// method does not change it otherwise.
			if (update.IsInstanceUpdated(LadderInstance.Scope.ID))
				ActivityTimeout = 1;
		}

		public void OnInstanceUpdated()
		{
			Redraw = true;
		}
		#endregion

		#region Methods
		public void InterlockLayoutDrawControl(Graphics g)
		{
			string name = LadderInstance.Name;

			// The background and name are drawn only while Redraw is set. The outline and LEDs
			// below are drawn on every call.
			if (Redraw)
			{
				g.DrawImage(backImage, new RectangleF(Location, ScaledControlSize));

				PointF labelLocation = (PointF)(Location + new Size(5, 10));
				statusLED.Location = Location + new Size(5, 52);
				activityLED.Location = Location + new Size(ScaledControlSize.Width - 18, 52);

				// The name is drawn twice: in black one pixel down and right, then in the text
				// brush, which gives a shadow. The text box is three font lines tall.
				g.DrawString(name, ScaledFont, Brushes.Black, new RectangleF(labelLocation + new Size(1, 1), new SizeF(ScaledControlSize.Width - 10, FontHeight * 3)), format);
				g.DrawString(name, ScaledFont, textBrush, new RectangleF(labelLocation, new SizeF(ScaledControlSize.Width - 10, FontHeight * 3)), format);
			}

			// Priority order: magenta when this tile is both the interlock selection and the last
			// selected tile, then lime for the single selection, then light green for membership
			// in the multi-selection.
			if (interlockLayout.InterlockSelection == this && interlockLayout.lastSelectedComponent == this)
			{
				selectionPen.Color = colorInterlocking;
				// The rectangle is inset by half the pen width so the 4-pixel stroke stays inside
				// the tile: it is offset by 2 and shrunk by 4 on each axis.
				g.DrawRectangle(selectionPen, new Rectangle(Location + new Size((int)(selectionPen.Width / 2f), (int)(selectionPen.Width / 2f)), ScaledControlSize - new Size((int)selectionPen.Width, (int)selectionPen.Width)));
			}
			else if (interlockLayout.SelectedComponent == this)
			{
				selectionPen.Color = colorSelected;
				g.DrawRectangle(selectionPen, new Rectangle(Location + new Size((int)(selectionPen.Width / 2f), (int)(selectionPen.Width / 2f)), ScaledControlSize - new Size((int)selectionPen.Width, (int)selectionPen.Width)));
			}
			else if (interlockLayout.multiSelection.Contains(this))
			{
				selectionPen.Color = colorSubSelected;
				g.DrawRectangle(selectionPen, new Rectangle(Location + new Size((int)(selectionPen.Width / 2f), (int)(selectionPen.Width / 2f)), ScaledControlSize - new Size((int)selectionPen.Width, (int)selectionPen.Width)));
			}

			// Uses the running status at the index of this instance's scope ID. It falls back to
			// default when there is no session or the index is out of range.
			InstanceStatus runningInstance = Session.Instance?.Instances.ElementAtOrDefault((int)LadderInstance.Scope.ID) ?? default;
			bool state = (Session.Online && runningInstance.Running);

			// The status LED is on only while the session is online and this instance is running.
			if (statusLED.State != state) statusLED.State = state;
			// The running color is set only when the LED is on. Otherwise ActiveColor is left as
			// it was.
			if (state) statusLED.ActiveColor = ledRunningColor;
			statusLED.updated = true;

			statusLED.DrawIR(g);
			activityLED.DrawIR(g);
			// The flag is cleared after drawing, so later calls skip the background and name until
			// something sets it again.
			Redraw = false;
		}

		/// <summary>
		/// Draws a translucent copy at any location, such as a drag preview. Matrix33 scales the
		/// alpha channel, so an opacity of 0.5 draws the image half transparent. This overload
		/// leaves Redraw, the LEDs and the selection outline alone.
		/// </summary>
		public void InterlockLayoutDrawControl(Graphics g, Point location, float opacity)
		{
			ColorMatrix colorMatrix = new ColorMatrix();
			colorMatrix.Matrix33 = opacity;

			ImageAttributes imageAttributes = new ImageAttributes();
			imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

			g.DrawImage(backImage, new Rectangle(location, ScaledControlSize), 0, 0, backImage.Width, backImage.Height, GraphicsUnit.Pixel, imageAttributes);

			string name = LadderInstance.Name;

			PointF labelLocation = (PointF)(location + new Size(5, 10));

			g.DrawString(name, ScaledFont, Brushes.Black, new RectangleF(labelLocation + new Size(1, 1), new SizeF(ScaledControlSize.Width - 10, FontHeight * 3)), format);
			g.DrawString(name, ScaledFont, textBrush, new RectangleF(labelLocation, new SizeF(ScaledControlSize.Width - 10, FontHeight * 3)), format);
		}

		/// <summary>
		/// If the editor is not a Control, this does nothing.
		/// </summary>
		public void InvalidateParentForm()
		{
			(interlockLayout as Control)?.Invalidate();
		}

		public void Dispose()
		{
			// These unsubscribe the two handlers added in the constructor. Without them, the
			// instance and the static monitor event keep referencing this tile.
			LadderInstance.InstanceUpdated -= OnInstanceUpdated;
			Device.Monitor.PLCUpdated -= OnRegistersChanged;
		}
		#endregion
	}
}
